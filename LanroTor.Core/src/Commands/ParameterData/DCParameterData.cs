/*
 * Carries the DC command's two parameters, a distance value and a time value built by
 * DCCommandBuilder, joined by an ASCII comma into the Value that ParameterizedCommand frames and
 * sends.
 */
using LanroTor.Core.Utils;
using System.Data;
using System.Text;

namespace LanroTor.Core.Commands.ParameterData
{
    public class DCParameterData : AbstractParameterData
    {

        public byte[] LengthBytes { get; set; }

        public byte[] TimeBytes { get; set; }

        public DCParameterData(byte[] lengthBytes,byte[] timeBytes)
        {
            LengthBytes = lengthBytes;
            TimeBytes = timeBytes;
            Name = "DC";
            Value = DataTransferHelper.MergeByteArray(LengthBytes, Encoding.ASCII.GetBytes(","), TimeBytes);
        }
    }
}
