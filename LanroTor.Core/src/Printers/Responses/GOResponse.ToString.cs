/*
 * Renders the optocoupler calibration value as {GO;value|} text.
 */
namespace LanroTor.Core.Printers.Responses
{
    public partial class GOResponse
    {
        public override string ToString()
        {
            return "{GO;" + OptocouplerCalibrationValue + "|}";
        }
    }
}
