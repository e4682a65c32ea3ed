/*
 * Reads an article number from bytes 3 to 6 of the custom data by turning each byte's high and low
 * parts into characters and dropping the first F. Input of seven bytes or fewer leaves ArtNo null
 * and StatusValid false.
 */
using System;
using System.Collections.Generic;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Printers.BleAd.model
{
    public class ArtNoStatus : AbstractItemStatus
    {
        public string ArtNo { get; }

        public ArtNoStatus(byte[] customData)
        {
            //目前的客户端Lanrotor打印序列号是 30812，但用0812方式可以打印出来
            //但lanrotor里面关联产品库关联商品时候是输入30812，第一个0字符未知，没有找到转换方式，目前只有填0812 才能获取到存在的商品
            //测试不同机器，此字节含义可能不同
            if (customData == null || customData.Length <= 6)
            {

                this.StatusValid = false;
                this.ArtNo = null;
            }
            else
            {
                this.StatusValid = true;
                // Each byte gives two pieces through ConvertLetter, the high part before the low,
                // joined in byte order 3, 4, 5, 6.
                var tempStr1 = ConvertLetter(DataTransferHelper.GetHighBits(customData[3])) + ConvertLetter(DataTransferHelper.GetLowBits(customData[3]));
                var tempStr2 = ConvertLetter(DataTransferHelper.GetHighBits(customData[4])) + ConvertLetter(DataTransferHelper.GetLowBits(customData[4]));
                var tempStr3 = ConvertLetter(DataTransferHelper.GetHighBits(customData[5])) + ConvertLetter(DataTransferHelper.GetLowBits(customData[5]));
                var tempStr4 = ConvertLetter(DataTransferHelper.GetHighBits(customData[6])) + ConvertLetter(DataTransferHelper.GetLowBits(customData[6]));

                var tempStr = tempStr1 + tempStr2 + tempStr3 + tempStr4;

                // Only the first F is removed, so F0812345 becomes 0812345, and any later F would
                // stay.
                var indexOfF = tempStr.IndexOf("F");

                if (indexOfF > -1)
                {
                    tempStr = tempStr.Remove(indexOfF, 1);
                }
                this.ArtNo = tempStr;

            }
        }

        /// <summary>
        /// Writes 10 to 15 as A to F and any other number in decimal, so 7 gives "7" and 16 gives
        /// "16".
        /// </summary>
        private string ConvertLetter(int number)
        {
            switch (number)
            {
                case 10:
                    return "A";
                case 11:
                    return "B";
                case 12:
                    return "C";
                case 13:
                    return "D";
                case 14:
                    return "E";
                case 15:
                    return "F";
                default:
                    return number.ToString();
            }

        }
    }
}
