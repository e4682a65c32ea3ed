/*
 * Parameter data for the PI command; its Value is the same address byte array that was passed in.
 */
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands
{
    class PIParameterData: AbstractParameterData
    {
        public byte[] Address { get; set; }

        public PIParameterData(byte[] address)
        {
            Address = address;
            Name = "PI";
            Value = Address;
        }
    }
}
