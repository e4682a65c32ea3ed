/*
 * Carries a serial number split into three four-byte groups, high, middle and low, which
 * SNCommandBuilder supplies and which form the SN parameter value joined by ASCII commas.
 */
using System.Data;
using System.Text;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands
{
    public class SNParameterData : AbstractParameterData
    {
        public byte[] High { get; set; }

        public byte[] Middle { get; set; }

        public byte[] Low { get; set; }

        public SNParameterData(byte[] H, byte[] M, byte[] L)
        {
            High = H;
            Middle = M;
            Low = L;
            Name = "SN";
            Value = DataTransferHelper.MergeByteArray(High, Encoding.ASCII.GetBytes(","), Middle, Encoding.ASCII.GetBytes(","), Low);
        }
    }
}
