/*
 * Key strings for voltage readings; each value matches its constant's name.
 */
namespace LanroTor.Core.Utils.Constants
{
    public class PowerVoltageConstant
    {
        public const string DC_VOLTAGE = "DC_VOLTAGE";
        public const string AA_VOLTAGE = "AA_VOLTAGE";
        public const string LI_VOLTAGE = "LI_VOLTAGE";       
    }
}
