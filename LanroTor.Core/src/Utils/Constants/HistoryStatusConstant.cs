/*
 * Key strings named for history counters such as total length, pages, cold starts, cuts, door and
 * battery; each value spells its own constant's name.
 */
namespace LanroTor.Core.Utils.Constants
{
    public class HistoryStatusConstant
    {
        public const string TOTAL_LENGTH = "TOTAL_LENGTH";
        public const string PRINT_PAGES = "PRINT_PAGES";
        public const string COLD_START_TIMES = "COLD_START_TIMES";
        public const string CUT_TIMES = "CUT_TIMES";
        public const string CUT_ERROR_TIMES = "CUT_ERROR_TIMES";
        public const string DOOR_TIMES = "DOOR_TIMES";
        public const string OPT_TIMES = "OPT_TIMES";
        public const string AA_BAT_TIMES = "AA_BAT_TIMES";
        public const string LI_BAT_TIMES = "LI_BAT_TIMES";
    }
}
