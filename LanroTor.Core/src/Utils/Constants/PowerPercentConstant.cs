/*
 * Key strings for battery percentages, each equal to its name.
 */
namespace LanroTor.Core.Utils.Constants
{
    public class PowerPercentConstant
    {
        public const string AA_PERCENT = "AA_PERCENT";
        public const string LI_PERCENT = "LI_PERCENT";
    }
}
