/*
 * Builds ParameterizedCommand instances. Each builder validates or maps its input and encodes it
 * as ASCII digits, mostly through ConvertDecimalToFourASCIIBytes, or as raw bytes. It then wraps
 * the result in the matching parameter data class under the same two-letter command name. Bad
 * input is handled in two ways: MP, DC, SZ and ST throw LanrotorException, while SG, PA, PT and PS
 * return null, so callers of those must check for null.
 */
using System.Data;
using System.Text;
using LanroTor.Core.Commands.ParameterData;
using LanroTor.Core.Commands;
using LanroTor.Core.Utils;
using LanroTor.Core.Printers.Responses;
using LanroTor.Core.Printers;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Config;

namespace LanroTor.Core.Commands
{
    /// <summary>
    /// 构造带参指令
    /// 示例 {MP;341,256|}
    /// 0. { 开始符
    /// 2-3. MP 功能码
    /// 4. ; 指令、值分割
    /// 5-7. 长度
    /// 8,9. ,| 结束符
    /// 10. } 结束符
    /// </summary>
    public sealed class ParameterizedCommandBuilder
    {
        public static ParameterizedCommand MPCommandBuilder(int length)
        {
            if (length > 9999 || length < 0)
            {
                throw new LanrotorException("Over flow max feed paper length");
            }

            // The four bytes are split into a high pair (indices 0 and 1) and a low pair (indices
            // 2 and 3), which MPParameterData sends as high, comma, low.
            var byteData = DataTransferHelper.ConvertDecimalToFourASCIIBytes(length);
            var lengthBytesL = new byte[] { byteData[2], byteData[3] };
            var lengthBytesH = new byte[] { byteData[0], byteData[1] };

            var mpPpc = new ParameterizedCommand("MP", new MPParameterData(lengthBytesH, lengthBytesL));
            return mpPpc;
        }

        public static ParameterizedCommand SGCommandBuilder(int xoffset, int yoffset, int w, int h, byte[] data)
        {
            // An offset of 9999 or more returns null rather than throwing.
            if (xoffset < 9999 && yoffset < 9999)
            {
                var xData = DataTransferHelper.ConvertDecimalToFourASCIIBytes(xoffset);
                var yData = DataTransferHelper.ConvertDecimalToFourASCIIBytes(yoffset);
                var wData = DataTransferHelper.ConvertDecimalToFourASCIIBytes(w);
                var hData = DataTransferHelper.ConvertDecimalToFourASCIIBytes(h);

                var parameterData = new SGParameterData(xData, yData, wData, hData, 6, data);

                var sgPpc = new ParameterizedCommand("SG", parameterData);
                return sgPpc;
            }

            return null;
        }

        public static ParameterizedCommand PDCommandBuilder(TestGraphEnum testGraphEnum)
        {
            // Each listed case assigns its own code, so the initial "03" matters only through
            // default, where an unlisted value gets the same code as Logo.
            string graph = "03";
            switch (testGraphEnum)
            {
                case TestGraphEnum.ThreeSegment:
                    graph = "00";
                    break;
                case TestGraphEnum.Grid:
                    graph = "01";
                    break;
                case TestGraphEnum.Ruler:
                    graph = "02";
                    break;
                case TestGraphEnum.Logo:
                    graph = "03";
                    break;
                default:
                    graph = "03";
                    break;
            }

            var parameterData = new PDParameterData(Encoding.ASCII.GetBytes(graph));

            var pdPpc = new ParameterizedCommand("PD", parameterData);
            return pdPpc;
        }


        public static ParameterizedCommand DECommandBuilder(LanguageEnum languageEnum)
        {
            // Codes are the two ASCII digits 00 to 20, in the order of the cases; an unlisted
            // value falls back to English's "00".
            string language = "00";
            switch (languageEnum)
            {
                case LanguageEnum.English:
                    language = "00";
                    break;
                case LanguageEnum.Chinese:
                    language = "01";
                    break;
                case LanguageEnum.French:
                    language = "02";
                    break;
                case LanguageEnum.Spanish:
                    language = "03";
                    break;
                case LanguageEnum.German:
                    language = "04";
                    break;
                case LanguageEnum.Portuguese:
                    language = "05";
                    break;
                case LanguageEnum.German2:
                    language = "06";
                    break;
                case LanguageEnum.Turkish:
                    language = "07";
                    break;
                case LanguageEnum.Japanese:
                    language = "08";
                    break;
                case LanguageEnum.ChineseHK:
                    language = "09";
                    break;
                case LanguageEnum.Russian:
                    language = "10";
                    break;
                case LanguageEnum.Polish:
                    language = "11";
                    break;
                case LanguageEnum.Finnish:
                    language = "12";
                    break;
                case LanguageEnum.Swedish:
                    language = "13";
                    break;
                case LanguageEnum.Arabic:
                    language = "14";
                    break;
                case LanguageEnum.Hebrew:
                    language = "15";
                    break;
                case LanguageEnum.Korean:
                    language = "16";
                    break;
                case LanguageEnum.Thirdded:
                    language = "17";
                    break;
                case LanguageEnum.Greek:
                    language = "18";
                    break;
                case LanguageEnum.Italian:
                    language = "19";
                    break;
                case LanguageEnum.Slovenic:
                    language = "20";
                    break;
                default:
                    language = "00";
                    break;
            }

            var parameterData = new DEParameterData(Encoding.ASCII.GetBytes(language));

            var dePpc = new ParameterizedCommand("DE", parameterData);
            return dePpc;
        }

        /// <summary>
        /// distance in mm
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static ParameterizedCommand DCCommandBuilder(double length, int time)
        {
            // The distance is scaled by 8 before encoding, so 12.5 gives 100, and the int cast
            // truncates, so 0.3 gives 2. Checking length*8 against 9999 caps length at 1249.875.
            if (length * 8 > 9999 || length < 0)
            {
                throw new LanrotorException("Over flow max feed paper length");
            }
            if (time > 9999 || time < 0)
            {
                throw new LanrotorException("Over flow max time");
            }
            var distanceData = DataTransferHelper.ConvertDecimalToFourASCIIBytes((int)(length * 8));
            var timeData = DataTransferHelper.ConvertDecimalToFourASCIIBytes(time);

            var parameterData = new DCParameterData(distanceData, timeData);

            var dcPpc = new ParameterizedCommand("DC", parameterData);
            return dcPpc;
        }

        public static ParameterizedCommand SZCommandBuilder(int length)
        {
            if (length > 9999 || length < 0)
            {
                throw new LanrotorException("Over flow max feed paper length");
            }

            // Same 0 to 9999 range as MP, but all four bytes are sent together with no comma
            // split.
            var byteData = DataTransferHelper.ConvertDecimalToFourASCIIBytes(length);
            
            var parameterData = new SZParameterData(byteData);

            var mpPpc = new ParameterizedCommand("SZ", parameterData);
            return mpPpc;
        }

        public static ParameterizedCommand STCommandBuilder(int time)
        {
            if (time > 9999 || time < 0)
            {
                throw new LanrotorException("Over flow max time");
            }

            // All four encoded bytes are sent as one value, with no comma split.
            var byteData = DataTransferHelper.ConvertDecimalToFourASCIIBytes(time);

            var parameterData = new STParameterData(byteData);

            var mpPpc = new ParameterizedCommand("ST", parameterData);
            return mpPpc;
        }

        /// <summary>
        /// index 0 hight speed 
        /// index 1 full speed 
        /// 
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static ParameterizedCommand PACommandBuilder(string index)
        {
            // Only the exact strings "00" and "01" are accepted and sent as their ASCII bytes; any
            // other string, including null or "0", returns null.
            if (index == "00" || index == "01")
            {
                var byteData = Encoding.ASCII.GetBytes(index);
                var parameterData = new PAParameterData(byteData);

                var paPpc = new ParameterizedCommand("PA", parameterData);
                return paPpc;
            }

            return null;
        }

        /// <summary>
        /// index 0 diecutting 
        /// index 1 Consecutive 
        /// index 2 Precutting 
        /// index 3 Ftype strip 
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static ParameterizedCommand PTCommandBuilder(string index)
        {
            // Only the exact strings "00" to "03" are accepted and sent as ASCII bytes; anything
            // else returns null.
            if (index == "00" || index == "01" || index == "02" || index == "03")
            {
                var byteData = Encoding.ASCII.GetBytes(index);
                var parameterData = new PTParameterData(byteData);

                var ptPpc = new ParameterizedCommand("PT", parameterData);
                return ptPpc;
            }

            return null;
        }

        /// <summary>
        /// index 0 standard cutter 
        /// index 1 Tape cutter
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static ParameterizedCommand PSCommandBuilder(byte index)
        {
            // Accepts raw byte values 0x00 through 0x0B and sends the byte itself rather than
            // ASCII digits; anything above 0x0B returns null.
            if (index == 0x00 || index == 0x01 || index == 0x02 || index == 0x03 || index == 0x04 || index == 0x05 || index == 0x06
                || index == 0x07 || index == 0x08 || index == 0x09 || index == 0x0A || index == 0x0B)
            {
                var byteData = new byte[] { index };
                var parameterData = new PSParameterData(byteData);

                var psPpc = new ParameterizedCommand("PS", parameterData);
                return psPpc;
            }

            return null;
        }

        public static ParameterizedCommand PICommandBuilder(MaterialInfoEnum materialInfoEnum, string address)
        {
            // The address string's ASCII bytes become the parameter value as given.
            var parameterData = new PIParameterData(Encoding.ASCII.GetBytes(address));

            var piPpc = new ParameterizedCommand("PI", parameterData);
            return piPpc;
        }

        public static ParameterizedCommand RLCommandBuilder(int length)
        {
            // The sign picks the direction, sent as ASCII '0' for zero or positive and '1' for
            // negative, and only the magnitude is then encoded.
            var way = length >= 0 ? (byte)0x00 : (byte)0x01;
            length = length < 0 ? -length : length;
            var b = DataTransferHelper.ConvertDecimalToFourASCIIBytes(length);

            // The direction character replaces the first of the four encoded bytes. The first pair
            // is therefore the direction plus byte 1, and the second pair is bytes 2 and 3. For
            // -25, the direction is '1' and 25 is the value encoded.
            var parameterData = new RLParameterData(new byte[] { way == 0x00 ? (byte)'0' : (byte)'1', b[1] }, new byte[] { b[2], b[3] });

            var rlPpc = new ParameterizedCommand("RL", parameterData);
            return rlPpc;
        }

        public static ParameterizedCommand SNCommandBuilder(string SN)
        {
            byte[] bytedata = null;
            // Pads a 10- or 11-character serial to 12 characters with ASCII zeros; any other
            // length passes through unchanged.
            if (SN.Length == 10)
            {
                SN += "00";
            }
            else if (SN.Length == 11)
            {
                SN += "0";
            }

            bytedata = Encoding.ASCII.GetBytes(SN);

            // The 12 bytes are split into three groups of four and sent comma separated, so
            // "ABCDEFGHIJ" becomes ABCD,EFGH,IJ00. Characters after the twelfth are dropped, and
            // fewer than 12 bytes make this indexing throw.
            var parameterData = new SNParameterData(new byte[] { bytedata[0], bytedata[1], bytedata[2], bytedata[3] },
                new byte[] { bytedata[4], bytedata[5], bytedata[6], bytedata[7] },
                new byte[] { bytedata[8], bytedata[9], bytedata[10], bytedata[11] });

            var snPpc = new ParameterizedCommand("SN", parameterData);
            return snPpc;
        }

        public static ParameterizedCommand DOCommandBuilder(int length)
        {
            var byteData = DataTransferHelper.ConvertDecimalToFourASCIIBytes(length);

            // Only the last two of the four encoded bytes, indices 2 and 3, are sent.
            var parameterData = new DOParameterData(new byte[] { byteData[2], byteData[3] });

            var mpPpc = new ParameterizedCommand("DO", parameterData);
            return mpPpc;
        }
    }
}
