/*
 * String constants for printer command codes and their framing text, index parameters for the PA,
 * PT and PS commands, and the minimum response length for each command that returns data.
 */
using System;

namespace LanroTor.Core.Utils
{
    public class CommandConstant
    {
        /// <summary>
        /// Framing and separator strings for command text; the closing piece is two characters, not
        /// one.
        /// </summary>
        public const string COMMAND_PREFIX = "{";
        public const string COMMAND_COMMA = ",";
        public const string COMMAND_SEMI_COLON = ";";
        public const string COMMAND_POSTFIX = "|}";

        /// <summary>
        /// Two-letter command codes; WO, DS, DT and XT are the same codes PrintRequestsHandler uses
        /// to build its die-cut commands.
        /// </summary>
        public const string COMMAND_DP = "DP";
        public const string COMMAND_SG = "SG";
        public const string COMMAND_DS = "DS";
        public const string COMMAND_ZZ = "ZZ";
        public const string COMMAND_MP = "MP";
        public const string COMMAND_WO = "WO";
        public const string COMMAND_XT = "XT";
        public const string COMMAND_DT = "DT";
        public const string COMMAND_DH = "DH";
        public const string COMMAND_DB = "DB";
        public const string COMMAND_C = "C";
        public const string COMMAND_PD = "PD";
        public const string COMMAND_PC = "PC";
        public const string COMMAND_PB = "PB";
        public const string COMMAND_PA = "PA";
        public const string COMMAND_GZ = "GZ";
        public const string COMMAND_SZ = "SZ";
        public const string COMMAND_GT = "GT";
        public const string COMMAND_ST = "ST";
        public const string COMMAND_GL = "GL";
        public const string COMMAND_PI = "PI";
        public const string COMMAND_GA = "GA";
        public const string COMMAND_RL = "RL";
        public const string COMMAND_HL = "HL";
        public const string COMMAND_SN = "SN";
        /// <summary>
        /// PA and PT index values are kept as two-character strings.
        /// </summary>
        public const string COMMAND_PA_INDEX_00 = "00";
        public const string COMMAND_PA_INDEX_01 = "01";

        public const string COMMAND_PT = "PT";
        public const string COMMAND_PT_INDEX_00 = "00";
        public const string COMMAND_PT_INDEX_01 = "01";
        public const string COMMAND_PT_INDEX_02 = "02";
        public const string COMMAND_PT_INDEX_03 = "03";

        public const string COMMAND_PS = "PS";

        /// <summary>
        /// Unlike the PA and PT indices, PS indices are bytes, running from 0x00 to 0x0b (00 to 11
        /// as named).
        /// </summary>
        public const Byte COMMAND_PS_INDEX_00 = 0x00;
        public const Byte COMMAND_PS_INDEX_01 = 0x01;
        public const Byte COMMAND_PS_INDEX_02 = 0x02;
        public const Byte COMMAND_PS_INDEX_03 = 0x03;
        public const Byte COMMAND_PS_INDEX_04 = 0x04;
        public const Byte COMMAND_PS_INDEX_05 = 0x05;
        public const Byte COMMAND_PS_INDEX_06 = 0x06;
        public const Byte COMMAND_PS_INDEX_07 = 0x07;
        public const Byte COMMAND_PS_INDEX_08 = 0x08;
        public const Byte COMMAND_PS_INDEX_09 = 0x09;
        public const Byte COMMAND_PS_INDEX_10 = 0x0a;
        public const Byte COMMAND_PS_INDEX_11 = 0x0b;

        public const string COMMAND_PN = "PN";

        public const string COMMAND_DE = "DE";
        public const string COMMAND_DC = "DC";
        public const string COMMAND_DO = "DO";
        public const string COMMAND_GO = "GO";

        /// <summary>
        /// Minimum lengths for printer responses. The trailing notes split a length into a fixed
        /// part plus repeated fields, e.g. WO's 15 is 5 + 2 × 5.
        /// </summary>
        public const int RESPONSE_DC_MIN_LENGTH = 15;
        public const int RESPONSE_GZ_MIN_LENGTH = 8;
        public const int RESPONSE_SZ_MIN_LENGTH = 8;
        public const int RESPONSE_GT_MIN_LENGTH = 8;
        public const int RESPONSE_ST_MIN_LENGTH = 8;
        public const int RESPONSE_GL_MIN_LENGTH = 6;
        public const int RESPONSE_DS_MIN_LENGTH = 18;
        public const int RESPONSE_DT_MIN_LENGTH = 18;
        public const int RESPONSE_DP_MIN_LENGTH = 7;
        public const int RESPONSE_WO_MIN_LENGTH = 15;//5+2*5
        public const int RESPONSE_DH_MIN_LENGTH = 7;
        public const int RESPONSE_DB_MIN_LENGTH = 8;    //5+3
        public const int RESPONSE_PC_MIN_LENGTH = 16;
        public const int RESPONSE_PB_MIN_LENGTH = 15; //5+2*5
        public const int RESPONSE_PA_MIN_LENGTH = 19;
        public const int RESPONSE_PT_MIN_LENGTH = 17; //5+2*6
        public const int RESPONSE_PS_MIN_LENGTH = 19;
        public const int RESPONSE_PN_MIN_LENGTH = 20; //5+3*5
        /// <summary>
        /// PI, RL and HL start from a base of 7 rather than 5.
        /// </summary>
        public const int RESPONSE_PI_MIN_LENGTH = 10; //7+3
        public const int RESPONSE_GA_MIN_LENGTH = 12; //5+7
        public const int RESPONSE_RL_MIN_LENGTH = 9; //7+2
        public const int RESPONSE_HL_MIN_LENGTH = 9; //7+2
        public const int RESPONSE_GO_MIN_LENGTH = 6; //5+1
    }
}
