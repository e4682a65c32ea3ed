/*
 * Carries the SZ command's four length bytes, built by SZCommandBuilder from a value between 0 and
 * 9999, used as the parameter value.
 */
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands.ParameterData
{
    public class SZParameterData : AbstractParameterData
    {
        
        public byte[] LengthBytes { get; set; }

        public SZParameterData(byte[] lengthBytes)
        {
            LengthBytes = lengthBytes;
            Name = "SZ";
            Value = LengthBytes;
        }
    }
}
