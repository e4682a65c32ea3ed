/*
 * Decodes three fault flags from bits 0, 1 and 2 of the first custom-data byte, as GetBit numbers
 * them.
 */
using System;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Printers.BleAd.model
{
    public class ErrorStatus : AbstractItemStatus
    {
        public Boolean ScissorsError { get; }
        public Boolean CabinOpen { get; }
        public Boolean InvalidMaterial { get; }

        /// <summary>
        /// True when no flag is set. With null or empty input every flag stays false, so this is
        /// also true and StatusValid must be checked separately.
        /// </summary>
        public Boolean IsOK()
        {
            return !ScissorsError && !CabinOpen && !InvalidMaterial;
        }

        public ErrorStatus(byte[] customData)
        {

            if (customData == null || customData.Length <= 0)
            {
                this.StatusValid = false;
            }
            else
            {
                this.StatusValid = true;
                this.ScissorsError = (DataTransferHelper.GetBit(customData[0], 0) == 1);
                this.CabinOpen = (DataTransferHelper.GetBit(customData[0], 1) == 1);
                this.InvalidMaterial = (DataTransferHelper.GetBit(customData[0], 2) == 1);
            }

        }
    }
}
