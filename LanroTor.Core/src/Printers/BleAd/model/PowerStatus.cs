/*
 * Decodes power source flags, connectability and battery capacity from bytes 1 and 2 of the custom
 * data; fewer than three bytes leaves it invalid with every flag false.
 */
using System;
using LanroTor.Core.Utils;
using Valrenia.POVX.Printers.Config;
namespace LanroTor.Core.Printers.BleAd.model
{
    public class PowerStatus : AbstractItemStatus
    {
        public Boolean AdapterInUse { get; }
        public Boolean LiBatteryInUse { get; }
        public Boolean DryBatteryInUse { get; }
        public byte BatteryCapacity { get; }

        public Boolean IsConnectable { get; }

        public Boolean IsAdapterInUse()
        {
            return AdapterInUse;
        }

        public PowerStatus(byte[] customData)
        {
            if (customData == null || customData.Length <= 2)
            {
                this.StatusValid = false;
            }
            else
            {
                this.StatusValid = true;
                this.AdapterInUse = (DataTransferHelper.GetBit(customData[1], 0) == 1);
                this.LiBatteryInUse = (DataTransferHelper.GetBit(customData[1], 1) == 1);
                this.DryBatteryInUse = (DataTransferHelper.GetBit(customData[1], 2) == 1);
                // A set bit 6 means not connectable; a clear bit means connectable.
                this.IsConnectable = (DataTransferHelper.GetBit(customData[1], 6) == 1) ? false : true;
                // Capacity is the raw value of byte 2, from 0 to 255, with no scaling.
                this.BatteryCapacity = customData[2];
            }
        }
    }
}
