/*
 * Parameter data for the DO command; its byte array serves as both data and Value.
 */
namespace LanroTor.Core.Commands
{
    public class DOParameterData: AbstractParameterData
    {
        public byte[] data
        { get; set;
        }
        public DOParameterData(byte[] data)
        {
            this.data = data;
            Name = "DO";
            Value = data;
        }
    }
}
