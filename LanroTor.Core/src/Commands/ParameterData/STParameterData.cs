/*
 * Carries the ST command's four time bytes from STCommandBuilder, which are sent unchanged as the
 * parameter value.
 */
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands.ParameterData
{
    public class STParameterData : AbstractParameterData
    {

        public byte[] TimeBytes { get; set; }

        public STParameterData(byte[] lengthBytes)
        {
            TimeBytes = lengthBytes;
            Name = "ST";
            Value = TimeBytes;
        }
    }
}
