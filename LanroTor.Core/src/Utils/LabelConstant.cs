/*
 * Two-digit color codes, numeric label material types and a default line width.
 */
namespace LanroTor.Core.Utils
{
    public class LabelConstant
    {
        /// <summary>
        /// Colors run contiguously from "00" to "14", and "99" marks an undefined color.
        /// </summary>
        public const string COLOR_BLACK = "00";
        public const string COLOR_WHITE = "01";
        public const string COLOR_YELLOW = "02";
        public const string COLOR_RED = "03";
        public const string COLOR_BLUE = "04";
        public const string COLOR_GREEN = "05";
        public const string COLOR_ORANGE = "06";
        public const string COLOR_SILVERY = "07";
        public const string COLOR_TRANSPARENT = "08";
        public const string COLOR_VIOLET = "09";
        public const string COLOR_BROWN = "10";
        public const string COLOR_GOLD = "11";
        public const string COLOR_PINK = "12";
        public const string COLOR_LIGHT_BLUE = "13";
        public const string COLOR_LIGHT_GREEN = "14";
        public const string COLOR_UNDEFINE = "99";
    

        /// <summary>
        /// Label type codes run from 0 to 4: continuous, general die-cutting, die-cut cable, F and
        /// continuous cable.
        /// </summary>
        public const int LABEL_TYPE_CONTINUOUS = 0;

        public const int LABEL_TYPE_GENERAL_DIE_CUTTING = 1;

        public const int LABEL_TYPE_DIE_CUT_CABLE = 2;

        public const int LABEL_TYPE_F = 3;

        public const int LABEL_TYPE_CONTINUOUS_CABLE = 4;

        public const int LINE_DEFAULT_WIDTH = 1;
    }
}
