namespace LanroTor.Core.Printers.Responses
{
    /// <summary>
    /// Holds the calibration reply as raw text, printed back inside "{HL;...|}".
    /// </summary>
    public class HLResponse
    {
        public string CalibrationValue { get; set; }

        public override string ToString()
        {
            return "{HL;" + CalibrationValue + "|}";
        }
    }
}
