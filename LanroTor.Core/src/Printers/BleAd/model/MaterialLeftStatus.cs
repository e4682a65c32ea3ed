/*
 * Decodes the label type and remaining length from bytes 7 and 8 of the custom data; fewer than
 * nine bytes marks it invalid.
 */
using System;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Printers.BleAd.model
{
    public class MaterialLeftStatus : AbstractItemStatus
    {
        public Boolean IsDieCuttingLabel { get; }
        public int Length { get; }
        public MaterialLeftStatus(byte[] customData)
        {
            if (customData == null || customData.Length <= 8)
            {
                this.StatusValid = false;
            }
            else
            {
                this.StatusValid = true;
                // Bits 7 and 6 of byte 7 form the type flag: 10 means not die-cut, 11 means
                // die-cut, and any other pair leaves it false.
                var typeFlag = DataTransferHelper.GetBit(customData[7], 7).ToString() + DataTransferHelper.GetBit(customData[7], 6).ToString();
                if (typeFlag == "10")
                {
                    IsDieCuttingLabel = false;
                }
                else if (typeFlag == "11")
                {
                    IsDieCuttingLabel = true;
                }

                // Combines the two bytes high byte first, so 0x81 and 0x2C give 129 * 256 + 44 =
                // 33068 before BitExtracted picks the length.
                var lengthStatus = ((int)customData[7]) * 256 + customData[8];

                Length = DataTransferHelper.BitExtracted(lengthStatus, 14, 1);


            }


        }
    }
}
