/*
 * Carries the PS command's single raw index byte, 0x00 to 0x0B from PSCommandBuilder, used as the
 * parameter value.
 */
namespace LanroTor.Core.Commands.ParameterData
{
    public class PSParameterData : AbstractParameterData
    {
        public byte[] IndexCode { get; set; }

        public PSParameterData(byte[] indexCode) : base()
        {
            IndexCode = indexCode;
            Name = "PS";
            Value = IndexCode;
        }
    }
}
