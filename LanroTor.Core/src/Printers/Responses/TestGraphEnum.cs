/*
 * Test patterns that PDCommandBuilder maps to codes 00 to 03 in declaration order.
 */
namespace LanroTor.Core.Printers.Responses
{
    public enum TestGraphEnum
    {
        ThreeSegment,
        Grid,
        Ruler,
        Logo,
    }
}
