/*
 * Holds the MP command's parameter as two byte pairs, high then low, and sends them as the high
 * pair, a comma, then the low pair.
 */
using System.Data;
using System.Text;
using LanroTor.Core.Utils;
namespace LanroTor.Core.Commands
{
    public class MPParameterData : AbstractParameterData
    {
        public byte[] LengthBytesL;
        public byte[] LengthBytesH;

        public MPParameterData(byte[] lH, byte[] lL)
        {
            LengthBytesH = lH;
            LengthBytesL = lL;
            Name = "MP";
            Value = DataTransferHelper.MergeByteArray(lH, Encoding.ASCII.GetBytes(","), lL);
        }
    }
}
