/*
 * Parameter data for the MP command, built from two ASCII byte arrays that are sent as LH, a
 * comma, then LL.
 */
using System;
using System.Text;
using Valrenia.POVX.Logs;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands
{
    public class MPParameterData: AbstractParameterData
    {
        public byte[] LH { get; set; }
        public byte[] LL { get; set; }
        public MPParameterData(byte[] lH, byte[] lL)
        {
            LH = lH;
            LL = lL;
            Name = "MP";
            Value = DataTransferHelper.MergeByteArray(
                LH,
                Encoding.ASCII.GetBytes(","),
                LL
                );
        }

        /// <summary>
        /// Reads LH followed by LL as one decimal ASCII number and divides it by 8. For example,
        /// "01" and "60" give 160 / 8 = 20.0. Any parse failure is logged and returns -1.
        /// </summary>
        public float GetHumanLength()
        {
            byte[] bHex = DataTransferHelper.MergeByteArray(LH, LL);
            float length = -1f;
            try
            {
                length = int.Parse(Encoding.ASCII.GetString(bHex)) / 8.0f;
            }
            catch (Exception ex)
            {
                PLog.VT("Error in GetHumanLength in MPParameterData.cs , " + ex.Message + "," + ex.StackTrace);
            }
            return length;
        }
    }
}
