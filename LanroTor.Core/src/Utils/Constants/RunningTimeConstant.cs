/*
 * Key strings for running-hour totals; each constant's value equals its own name.
 */
namespace LanroTor.Core.Utils.Constants
{
    public class RunningTimeConstant
    {
        public const string TOTAL_HOURS = "TOTAL_HOURS";
        public const string DC_POWER_HOURS = "DC_POWER_HOURS";
        public const string LI_POWER_HOURS = "LI_POWER_HOURS";
        public const string AA_POWER_HOURS = "AA_POWER_HOURS";
    }
}
