namespace LanroTor.Core.Printers.Responses
{
    /// <summary>
    /// Holds the optocoupler calibration reply as raw text, printed back inside "{GO;...|}".
    /// </summary>
    public class GOResponse
    {
        public string OptocouplerCalibrationValue { get; set; }

        public override string ToString()
        {
            return "{GO;" + OptocouplerCalibrationValue + "|}";
        }
    }
}
