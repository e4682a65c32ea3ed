/*
 * Carries the PT command's index, ASCII "00" to "03" from PTCommandBuilder, used unchanged as the
 * parameter value.
 */
namespace LanroTor.Core.Commands.ParameterData
{
    public class PTParameterData : AbstractParameterData
    {
        public byte[] IndexCode { get; set; }

        public PTParameterData(byte[] indexCode)
        {
            IndexCode = indexCode;
            Name = "PT";
            Value = IndexCode;
        }
    }
}
