/*
 * Renders the calibration value as {HL;value|} response text.
 */
namespace LanroTor.Core.Printers.Responses
{
    public partial class HLResponse
    {
        public override string ToString()
        {
            return "{HL;" + CalibrationValue + "|}";
        }
    }
}
