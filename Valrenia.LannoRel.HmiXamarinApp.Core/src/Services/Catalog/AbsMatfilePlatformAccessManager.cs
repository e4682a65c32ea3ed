using System;
using System.Collections.Generic;
using System.Linq;
using MaterialCatalog;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services.Catalog
{
    /// <summary>
    /// The printing devices whose material files the platform offers, given by their device codes
    /// (the "D.." part of a material file's relation string).
    /// </summary>
    public abstract class AbsMatfilePlatformAccessManager : IMatfilePlatformAccessManager
    {
        /// <summary>
        /// Display names of the known printing devices.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> DeviceNames =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "D16", "THERMOMARK ROLL" },
                { "D17", "THERMOMARK CARD" },
            };

        private readonly HashSet<string> supportedDeviceCodes;

        protected AbsMatfilePlatformAccessManager(string[] supportedDeviceCodes)
        {
            this.supportedDeviceCodes = new HashSet<string>(
                (supportedDeviceCodes ?? Array.Empty<string>()).Select(code => code.Trim()),
                StringComparer.OrdinalIgnoreCase);
        }

        public bool IsSupportedPrintingDevice(string deviceCode)
        {
            return !string.IsNullOrEmpty(deviceCode) && supportedDeviceCodes.Contains(deviceCode.Trim());
        }

        /// <summary>
        /// The device's display name, or its code when the name is not known.
        /// </summary>
        public string GetPrintingDeviceNameByCode(string deviceCode)
        {
            if (string.IsNullOrEmpty(deviceCode))
            {
                return deviceCode;
            }

            return DeviceNames.TryGetValue(deviceCode.Trim(), out var name) ? name : deviceCode;
        }
    }
}
