/*
 * Named byte value pair; no shown code reads or writes it.
 */
namespace LanroTor.Core.Commands
{
    public class AbstractParameterData
    {
        public string Name { get; set; }
        public byte[] Value { get; set; }
    }
}
