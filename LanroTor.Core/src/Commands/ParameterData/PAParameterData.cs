/*
 * Carries the PA command's index, ASCII "00" or "01" from PACommandBuilder, used unchanged as the
 * parameter value.
 */
namespace LanroTor.Core.Commands.ParameterData
{
    public class PAParameterData : AbstractParameterData
    {
        public byte[] IndexCode { get; set; }

        public PAParameterData(byte[] indexCode)
        {
            IndexCode = indexCode;
            Name = "PA";
            Value = IndexCode;
        }
    }
}
