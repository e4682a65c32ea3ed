/*
 * Turns one raw printer reply, held as a byte array, into typed result objects. Each public parser
 * reads fixed byte offsets from ResponseByte and fills a new response object. Before reading,
 * every parser calls IsResponseBytesLengthValid with its minimum length, so a short reply throws
 * LanrotorException instead of returning a half-filled object. Text fields are ASCII slices taken
 * with DataTransferHelper.SubArray, numbers come from int.Parse, and binary fields are combined
 * from single bytes. The PT, PS, GZ, GT and DC parsers preset their numbers to -1 and catch parse
 * failures, logging them through PLog, so a bad digit leaves -1 rather than throwing.
 */
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Config;
using System;
using System.Text;
using LanroTor.Core.Printers.Responses;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Printers {
    /// <summary>
    /// The parsers only read ResponseByte and never change it, so any number of them can be called
    /// on the same instance, in any order.
    /// </summary>
    public class LanroTorResponse {
        /// <summary>
        /// Byte array received from printer in response to ESC/VCT commands.
        /// </summary>
        public byte[] ResponseByte { get; private set; }
        public string Name { get; set; }
        /// <summary>
        /// The array reference is stored as given. A null array makes every parser throw
        /// NullReferenceException at the length check, because that check reads
        /// ResponseByte.Length.
        /// </summary>
        public LanroTorResponse(byte[] bytes) {
            ResponseByte = bytes;
        }
        /// <summary>
        /// Convert received bytes to String for debugging purpose.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // ASCII decoding turns every byte above 0x7F into '?', so replies with binary fields,
            // such as the DS sizes or the DB version bytes, come out partly unreadable.
            return Encoding.ASCII.GetString(ResponseByte);
        }

        #region Response parser methods
        /// <summary>
        /// Year, month and day are kept as the raw ASCII text of their slices, with no numeric
        /// parsing or range check, so non-digit bytes pass straight through.
        /// </summary>
        public PCResponse PCResponseParse() {
            var pcResponse = new PCResponse();
            if (IsResponseBytesLengthValid(16)) {
                string year = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8));
                string month = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 9, 11));
                string day = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 12, 14));

                pcResponse.Year = year;
                pcResponse.Month = month;
                pcResponse.Day = day;
            }
            return pcResponse;
        }

        public PBResponse PBResponseParse() {
            var PBResponse = new PBResponse();

            if (IsResponseBytesLengthValid(15)) {
                string beforeModelNo = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8));
                string afterModelNo = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 9, 13));

                // Substring(1) drops the first character of the first slice before the two slices
                // are joined, e.g. slices "X12" and "345" give "12345".
                PBResponse.ModelNO = beforeModelNo.Substring(1) + afterModelNo;
            }

            return PBResponse;
        }

        public PAResponse PAResponseParse() {
            var PAResponse = new PAResponse();
            if (IsResponseBytesLengthValid(19)) {
                string indexCode = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 6));
                string modelNameSection = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 7, 17));

                // Trim strips any padding spaces around each text slice.
                PAResponse.IndexCode = indexCode.Trim();
                PAResponse.ModelNameSection = modelNameSection.Trim();
            }
            return PAResponse;

        }

        public PTResponse PTResponseParse() {
            var PTResponse = new PTResponse();
            if (IsResponseBytesLengthValid(17)) {
                // The -1 preset is what the caller sees when any of the three int.Parse calls
                // fails, because the catch only logs.
                PTResponse.Time = -1;
                try {
                    //response is in hour:minute:second
                    int hourDigits = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 7, 9)));
                    int minuteDigits = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 10, 12)));
                    int secondDigits = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 13, 15)));
                    // The clock is packed as a decimal HHMMSS number: 12:34:56 gives 12*10000 +
                    // 34*100 + 56 = 123456.
                    PTResponse.Time = ((hourDigits * 10000) + (minuteDigits * 100) + secondDigits);
                } catch (Exception ex) {
                    PLog.VT("Error in PTResponseParse , " + ex.Message + "," + ex.StackTrace);
                }
            }
            return PTResponse;
        }

        public PSResponse PSResponseParse() {
            var PSResponse = new PSResponse();
            if (IsResponseBytesLengthValid(19)) {
                // DD, the byte at index 4, selects which single counter this reply carries. XXXX,
                // YYYY and ZZ keep the raw slices whatever DD is.
                PSResponse.DD = ResponseByte[4];
                PSResponse.XXXX = DataTransferHelper.SubArray(ResponseByte, 6, 10);
                PSResponse.YYYY = DataTransferHelper.SubArray(ResponseByte, 11, 15);
                PSResponse.ZZ = DataTransferHelper.SubArray(ResponseByte, 16, 18);
                // Every decoded field is preset to -1, so only the field named by DD changes. A DD
                // value outside 0x00 to 0x0B leaves all of them at -1.
                PSResponse.TotalLength = -1;
                PSResponse.PrintPages = -1;
                PSResponse.ColdStarts = -1;
                PSResponse.CutTimes = -1;
                PSResponse.DoorTimes = -1;
                PSResponse.OptTimes = -1;
                PSResponse.CutErrorTimes = -1;
                PSResponse.AABatTimes = -1;
                PSResponse.LiBatTimes = -1;
                PSResponse.DC = -1;
                PSResponse.AA = -1;
                PSResponse.AAPercent = -1;
                PSResponse.Li = -1;
                PSResponse.LiPercent = -1;
                try {
                    switch (PSResponse.DD) {
                        case 0x00:
                            // TotalLength takes its high part from the slice starting at index 6,
                            // while the other split counters start theirs at index 8. Example:
                            // high 12 and low 3456 give 12*10000 + 3456 = 123456.
                            int lengthHigh = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 6, 10)));
                            int lengthLow = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                            PSResponse.TotalLength = (lengthHigh * 10000) + lengthLow;
                            break;
                        case 0x01:
                            // Each of these counters uses the same high*10000 + low scheme. If the
                            // high slice fails to parse, the field stays -1.
                            int pagesHigh = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                            int pagesLow = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                            PSResponse.PrintPages = (pagesHigh * 10000) + pagesLow;
                            break;
                        case 0x02:
                            int startsHigh = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                            int startsLow = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                            PSResponse.ColdStarts = (startsHigh * 10000) + startsLow;
                            break;
                        case 0x03:
                            int timesHigh = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                            int timesLow = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                            PSResponse.CutTimes = (timesHigh * 10000) + timesLow;
                            break;
                        case 0x04:
                            int openHigh = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                            int openLow = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                            PSResponse.DoorTimes = (openHigh * 10000) + openLow;
                            break;
                        case 0x05:
                            int optHigh = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                            int optLow = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                            PSResponse.OptTimes = (optHigh * 10000) + optLow;
                            break;
                        case 0x06:
                            // Codes 0x06 to 0x08 parse the whole XXXX slice as one number instead
                            // of splitting it into high and low parts.
                            int errorTimes = int.Parse(Encoding.ASCII.GetString(PSResponse.XXXX));
                            PSResponse.CutErrorTimes = errorTimes;
                            break;
                        case 0x07:
                            int AABatTimes = int.Parse(Encoding.ASCII.GetString(PSResponse.XXXX));
                            PSResponse.AABatTimes = AABatTimes;
                            break;
                        case 0x08:
                            int LiBatTimes = int.Parse(Encoding.ASCII.GetString(PSResponse.XXXX));
                            PSResponse.LiBatTimes = LiBatTimes;
                            break;
                        case 0x09:
                            int dcIntegerPart = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                            int dcDecimalPart = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 13, 15)));
                            // The value is an integer part plus hundredths: 12 and 34 give 12 +
                            // 0.34 = 12.34, stored as a float and so only approximately.
                            PSResponse.DC = dcIntegerPart + (0.01f * dcDecimalPart);
                            break;
                        case 0x0A:
                            int aaIntegerPart = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                            int aaDecimalPart = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 13, 15)));
                            // All three parses run before either field is assigned, so a failure
                            // in any of them leaves both AA and AAPercent at -1.
                            int aaPercentage = int.Parse(Encoding.ASCII.GetString(PSResponse.ZZ));
                            PSResponse.AA = aaIntegerPart + (0.01f * aaDecimalPart);
                            PSResponse.AAPercent = aaPercentage;
                            break;

                        case 0x0B:
                            int liIntegerPart = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                            int liDecimalPart = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 13, 15)));
                            // As in the AA case, Li and LiPercent are assigned only after all
                            // three parses succeed.
                            int liPercentage = int.Parse(Encoding.ASCII.GetString(PSResponse.ZZ));
                            PSResponse.Li = liIntegerPart + (0.01f * liDecimalPart);
                            PSResponse.LiPercent = liPercentage;
                            break;
                    }
                } catch (Exception ex) {
                    // Any parse failure is logged here, and the object is still returned with its
                    // -1 presets.
                    PLog.VT("Error in PSResponseParse , " + ex.Message + "," + ex.StackTrace);
                }
            }
            return PSResponse;
        }

        /// <summary>
        /// Left-pads single values to two characters: 7 gives "07", while 12 gives "12".
        /// </summary>
        private string ConvertToString(int dD) {
            if (dD < 10) {
                return "0" + dD.ToString();
            }
            return dD.ToString();
        }

        public PNResponse PNResponseParse() {
            var PNResponse = new PNResponse();
            if (IsResponseBytesLengthValid(20)) {
                string a = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8));
                string b = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 9, 13));
                string c = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 14, 16));
                // The three slices are joined with no separator between them.
                PNResponse.SerialNO = (a + b + c);
            }
            return PNResponse;
        }

        public GZResponse GZResponseParse() {
            var GZResponse = new GZResponse();
            if (IsResponseBytesLengthValid(8)) {
                // Length stays -1 if the slice is not a valid integer.
                GZResponse.Length = -1;
                try {
                    GZResponse.Length = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8)));
                } catch (Exception ex) {
                    PLog.VT("Error in GZResponseParse method , " + ex.Message + "," + ex.StackTrace);
                }
            }
            return GZResponse;
        }

        public GTResponse GTResponseParse() {
            var GTResponse = new GTResponse();
            if (IsResponseBytesLengthValid(8)) {
                GTResponse.Time = -1;
                try {
                    GTResponse.Time = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8)));
                } catch (Exception ex) {
                    PLog.VT("Error in GTResponseParse , " + ex.Message + "," + ex.StackTrace);

                }
            }
            return GTResponse;
        }

        public GLResponse GLResponseParse() {
            var GLResponse = new GLResponse();
            if (IsResponseBytesLengthValid(6)) {
                // The two ASCII characters after index 4 are passed to GetLanguage as a code.
                GLResponse.Language = GetLanguage(DataTransferHelper.SubArray(ResponseByte, 4, 6));
            }

            return GLResponse;
        }

        /// <summary>
        /// Matches the two-character code exactly, "00" through "20". Anything else, such as " 5",
        /// "5" or "21", gives INVALID.
        /// </summary>
        private LanguageEnum GetLanguage(byte[] bytes) {
            var language = LanguageEnum.INVALID;
            string value = Encoding.ASCII.GetString(bytes);
            switch (value) {
                case "00":
                    language = LanguageEnum.Greek;
                    break;
                case "01":
                    language = LanguageEnum.Croatian;
                    break;
                case "02":
                    language = LanguageEnum.French;
                    break;
                case "03":
                    language = LanguageEnum.Brazilian;
                    break;
                case "04":
                    language = LanguageEnum.Korean;
                    break;
                case "05":
                    language = LanguageEnum.ChineseSimplified;
                    break;
                case "06":
                    language = LanguageEnum.JapaneseKatakana;
                    break;
                case "07":
                    language = LanguageEnum.Russian;
                    break;
                case "08":
                    language = LanguageEnum.SpanishIberian;
                    break;
                case "09":
                    language = LanguageEnum.Indonesian;
                    break;
                case "10":
                    language = LanguageEnum.Czech;
                    break;
                case "11":
                    language = LanguageEnum.English;
                    break;
                case "12":
                    language = LanguageEnum.Japanese;
                    break;
                case "13":
                    language = LanguageEnum.Spanish_LA;
                    break;
                case "14":
                    language = LanguageEnum.Thai;
                    break;
                case "15":
                    language = LanguageEnum.SerboCroatian;
                    break;
                case "16":
                    language = LanguageEnum.Portuguese;
                    break;
                case "17":
                    language = LanguageEnum.Dutch;
                    break;
                case "18":
                    language = LanguageEnum.Italian;
                    break;
                case "19":
                    language = LanguageEnum.German;
                    break;
                case "20":
                    language = LanguageEnum.ChineseRTL;
                    break;
                default:
                    language = LanguageEnum.INVALID;
                    break;
            }

            return language;
        }

        public DCResponse DCResponseParse() {
            var DCResponse = new DCResponse();
            if (IsResponseBytesLengthValid(15)) {
                DCResponse.Length = -1;
                DCResponse.Time = -1;
                try {
                    // Length is parsed before Time, so if only the Time slice is malformed, Length
                    // keeps its value and Time stays -1.
                    DCResponse.Length = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8)));
                    DCResponse.Time = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 9, 13)));
                } catch (Exception ex) {
                    PLog.VT("Error in DCResponseParse , " + ex.Message + "," + ex.StackTrace);
                }
            }
            return DCResponse;
        }

        public DSResponse DSResponseParse() {
            var DSResponse = new DSResponse();
            if (IsResponseBytesLengthValid(18)) {
                // Fixed offsets are read: type code at 4, status flags at 6, SGSerial at 8, length
                // at 9 to 11, column at 13 to 14 and width at 16 to 17. Byte 4 is also passed to
                // GetWidth as a fallback.
                DSResponse.Type = GetDSType(ResponseByte[4]);
                DSResponse.Status = GetDSStatusV2(ResponseByte[6]);
                DSResponse.Length = GetDSLength(ResponseByte);
                DSResponse.ColumnLeft = GetColumnLeft(ResponseByte[13], ResponseByte[14]);
                DSResponse.Width = GetWidth(ResponseByte[16], ResponseByte[17], ResponseByte[4]);
                DSResponse.SGSerial = GetSGSerial(ResponseByte);
            }
            // Logging comes after parsing, so the log line shows the decoded fields through
            // DSResponse.ToString.
            PLog.VTM(string.Format("DSResponse: {0}", DSResponse));
            return DSResponse;
        }

        private byte GetSGSerial( byte[] responseByte) {
            return responseByte[8];
        }

        private MaterialStatus GetDSStatusV2(byte v) {
            // Each bit is read as its own flag, so several can be set at once. For example, 0x06
            // sets CabinOpen and NoMaterial. Bit 0x80 is not read, and 0 leaves every flag false.
            MaterialStatus ms = new MaterialStatus {
                ScissorsError = (v & 0x01) == 0x01,
                CabinOpen = (v & 0x02) == 0x02,
                NoMaterial = (v & 0x04) == 0x04,
                CancelPrint = (v & 0x08) == 0x08,
                InvalidMaterial = (v & 0x10) == 0x10,
                LowBattery = (v & 0x20) == 0x20,
                ValidationError = (v & 0x40) == 0x40
            };
            return ms;
        }

        private float GetWidth(byte widH, byte widL, byte type) {
            var width = 0.0f;
            // The two bytes form a big-endian 16-bit count. A zero count falls back to the nominal
            // millimetre size of the type code, which may be -1 or -2. Otherwise the count is
            // divided by 80: 0x01 and 0x90 give 400, and 400/80 = 5.0.
            var Res = (widH * 256 + widL);
            if (Res == 0) {
                width = GetDSType(type);
            } else {
                width = Res * 1.0f / 80;
            }
            return width;
        }

        private int GetColumnLeft(byte colH, byte colL) {
            // Big-endian 16-bit value: 0x01 and 0x2C give 256 + 44 = 300.
            return (colH * 256 + colL);
        }

        public DTResponse DTResponseParse() {
            var DTResponse = new DTResponse();
            if (IsResponseBytesLengthValid(18)) {
                // Label type comes from the digit at index 15, paper colour from the slice at 9,
                // ribbon colour from the slice at 12, and the label count from the slice at 4.
                DTResponse.LabelType = GetLabelType(ResponseByte);
                DTResponse.PaperColor = GetPaperColor(ResponseByte);
                DTResponse.RibbColor = GetRibbColor(ResponseByte);
                DTResponse.TotalLabel = GetTotalLabel(ResponseByte);
            }
            return DTResponse;
        }

        /// <summary>
        /// Read material details for a token 
        /// </summary>
        /// <returns></returns>
        public DPResponse DPResponseParse() {
            DPResponse DPResponse = new DPResponse();
            if (IsResponseBytesLengthValid(7)) {
                // The whole reply is decoded as text here, not a fixed slice, because the material
                // name sits between separators.
                var value = Encoding.ASCII.GetString(ResponseByte);

                if (value != null) {
                    // 0;0437||1;WT22DO|
                    //Where DO is material identifier                    
                    var semiColon = value.IndexOf(";");
                    // Both IndexOf calls return the first match. For the sample in the comment
                    // above, ';' is at 1 and '|' is at 6, so Substring(2, 4) gives "0437".
                    var closingBracket = value.IndexOf("|");
                    // If either separator is missing or sits at index 0, MaterialName is left
                    // null.
                    if (semiColon > 0 && closingBracket > 0) {
                        DPResponse.MaterialName = value.Substring(semiColon + 1, (closingBracket - semiColon - 1));
                    }
                }
            }

            return DPResponse;
        }

        public WOResponse WOResponseParse() {
            var WOResponse = new WOResponse();
            if (IsResponseBytesLengthValid(15)) {
                // The layout is chosen by exact length. A 16-byte reply has the model slice from 4
                // to 10 and version bytes 11 and 13. A 15-byte reply has the model slice one byte
                // shorter and version bytes 10 and 12. Other lengths leave both fields null.
                if (ResponseByte.Length == 16) {
                    //New Firmware 
                    byte[] modelNameBytes = DataTransferHelper.SubArray(ResponseByte, 4, 10);
                    WOResponse.ModelName = Encoding.ASCII.GetString(modelNameBytes);

                    // The version is high*256 + low written as a decimal string: bytes 0x01 and
                    // 0x02 give "258".
                    WOResponse.Version = Convert.ToString(ResponseByte[11] * 256 + ResponseByte[13]);
                } else if (ResponseByte.Length == 15) {
                    //New Firmware with modelname length only 5 characters
                    byte[] modelNameBytes = DataTransferHelper.SubArray(ResponseByte, 4, 9);
                    WOResponse.ModelName = Encoding.ASCII.GetString(modelNameBytes);

                    WOResponse.Version = Convert.ToString(ResponseByte[10] * 256 + ResponseByte[12]);
                } else if (ResponseByte.Length == 12 || ResponseByte.Length == 11) {
                    Console.WriteLine("An Old firmware is used.");
                }
            }

            return WOResponse;
        }

        public DHResponse DHResponseParse() {
            var DHResponse = new DHResponse();
            // The -1 preset comes before the length check and also stands for any byte that is not
            // a digit from '1' to '9'.
            DHResponse.Cache = -1;
            if (IsResponseBytesLengthValid(7)) {
                // Bytes 49 to 57 are the ASCII digits '1' to '9', and digit n maps to n*1000. '0'
                // falls to the default, -1.
                switch (ResponseByte[4]) {
                    case 49:
                        DHResponse.Cache = 1000;
                        break;
                    case 50:
                        DHResponse.Cache = 2000;
                        break;
                    case 51:
                        DHResponse.Cache = 3000;
                        break;
                    case 52:
                        DHResponse.Cache = 4000;
                        break;
                    case 53:
                        DHResponse.Cache = 5000;
                        break;
                    case 54:
                        DHResponse.Cache = 6000;
                        break;
                    case 55:
                        DHResponse.Cache = 7000;
                        break;
                    case 56:
                        DHResponse.Cache = 8000;
                        break;
                    case 57:
                        DHResponse.Cache = 9000;
                        break;
                    default:
                        DHResponse.Cache = -1;
                        break;
                }
            }

            return DHResponse;
        }

        public DBResponse DBResponseParse() {
            var DBResponse = new DBResponse();
            if (IsResponseBytesLengthValid(8)) {
                // The shift binds tighter than '|', so this is (byte 4 << 8) | byte 6, and byte 5
                // is skipped. For example, 0x02 and 0x10 give 528, returned as "528".
                DBResponse.FirmwareVersion = Convert.ToString(ResponseByte[4] << 8 | ResponseByte[6]);
            }

            return DBResponse;
        }

        /// <summary>
        /// return the total length from response bytes
        /// </summary>
        /// <param name="responseByte"></param>
        /// <returns></returns>
        private int GetDSLength(byte[] responseByte) {
            int length = 0;
            byte[] lengthDigits = new byte[3];
            // Copies bytes 9, 10 and 11, the raw length count.
            for (int i = 9; i < 12; i++) {
                lengthDigits[i - 9] = responseByte[i];
            }

            for (int j = 0; j < 3; j++) {
                int shiftBits = (2 - j) * 8;
                // Assembles a big-endian 24-bit value: 0x00, 0x0C and 0x80 give 0 + 12*256 + 128 =
                // 3200.
                length += (lengthDigits[j] & 0xff) << shiftBits;
            }

            // Integer division truncates: 3200 gives 400, and 3207 also gives 400.
            return (int)(length / 8); //return mm
        }

        /// <summary>
        /// Get the material status based on a code. 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private MaterialStatusEnum GetDSStatus(byte value) {
            MaterialStatusEnum materialStatus = MaterialStatusEnum.InvalidMaterial;
            // One code maps to one status, 0x00 to 0x06. Every other code, like 0x01, maps to
            // InvalidMaterial.
            switch (value) {
                case 0x00:
                    materialStatus = MaterialStatusEnum.NormalMaterial;
                    break;
                case 0x01:
                    materialStatus = MaterialStatusEnum.InvalidMaterial;
                    break;
                case 0x02:
                    materialStatus = MaterialStatusEnum.NoMaterial;
                    break;
                case 0x03:
                    materialStatus = MaterialStatusEnum.ScissorsError;
                    break;
                case 0x04:
                    materialStatus = MaterialStatusEnum.CabinOpen;
                    break;
                case 0x05:
                    materialStatus = MaterialStatusEnum.CancelPrint;
                    break;
                case 0x06:
                    materialStatus = MaterialStatusEnum.ValidationError;
                    break;
                default:
                    materialStatus = MaterialStatusEnum.InvalidMaterial;
                    break;
            }

            return materialStatus;
        }

        /// <summary>
        /// Return the Material type mm based on a code code.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Value in mm</returns>
        private int GetDSType(byte value) {

            var materialSize = -2;
            // Codes are not in size order: 0x0D gives 16 mm, between 0x03 (14) and 0x04 (18). 0x07
            // gives -1, and any code not listed gives -2. DSResponse.IsTypeValid compares only
            // against -1.
            switch (value) {
                case 0x00:
                    materialSize = 6;
                    break;
                case 0x01:
                    materialSize = 10;
                    break;
                case 0x02:
                    materialSize = 12;
                    break;
                case 0x03:
                    materialSize = 14;
                    break;
                case 0x0D:
                    materialSize = 16;
                    break;
                case 0x04:
                    materialSize = 18;
                    break;
                case 0x05:
                    materialSize = 22;
                    break;
                case 0x06:
                    materialSize = 24;
                    break;
                case 0x08:
                    materialSize = 26;
                    break;
                case 0x09:
                    materialSize = 28;
                    break;
                case 0x0A:
                    materialSize = 32;
                    break;
                case 0x0B:
                    materialSize = 36;
                    break;
                case 0x0C:
                    materialSize = 40;
                    break;
                case 0x07: //invalid material
                    materialSize = -1;
                    break;

                default:
                    materialSize = -2;
                    break;
            }
            return materialSize;
        }

        /// <summary>
        /// return the total number of labels from response bytes
        /// </summary>
        /// <param name="responseByte"></param>
        /// <returns></returns>
        private int GetTotalLabel(byte[] responseByte) {
            byte[] bytes = DataTransferHelper.SubArray(responseByte, 4, 8);
            // The four bytes from index 4 are converted to a number by the shared helper.
            return DataTransferHelper.ConvertFourASCIIBytesToDecimal(bytes);
        }

        private MaterialColorEnum GetRibbColor(byte[] responseByte) {
            var result = MaterialColorEnum.Invalid;
            // The ribbon colour code starts at index 12, right after the paper colour slice at 9.
            // Both go through GetMaterialColorEnum.
            byte[] value = DataTransferHelper.SubArray(responseByte, 12, 14);
            string colorCode = Encoding.ASCII.GetString(value);
            result = GetMaterialColorEnum(colorCode);
            return result;

        }

        private MaterialColorEnum GetPaperColor(byte[] responseByte) {
            var result = MaterialColorEnum.Invalid;
            byte[] value = DataTransferHelper.SubArray(responseByte, 9, 11);
            string colorCode = Encoding.ASCII.GetString(value);
            result = GetMaterialColorEnum(colorCode);
            return result;
        }
        private MaterialColorEnum GetMaterialColorEnum(string colorCode) {
            var result = MaterialColorEnum.Invalid;
            // "00" through "14" are colours, and "99" gives Undefined. Undefined is separate from
            // Invalid, which covers every other string.
            switch (colorCode) {
                case "00":
                    result = MaterialColorEnum.Black;
                    break;
                case "01":
                    result = MaterialColorEnum.White;
                    break;
                case "02":
                    result = MaterialColorEnum.Yellow;
                    break;
                case "03":
                    result = MaterialColorEnum.Red;
                    break;
                case "04":
                    result = MaterialColorEnum.Blue;
                    break;
                case "05":
                    result = MaterialColorEnum.Green;
                    break;
                case "06":
                    result = MaterialColorEnum.Orange;
                    break;
                case "07":
                    result = MaterialColorEnum.Silvery;
                    break;
                case "08":
                    result = MaterialColorEnum.Transparent;
                    break;
                case "09":
                    result = MaterialColorEnum.Violet;
                    break;
                case "10":
                    result = MaterialColorEnum.Brown;
                    break;
                case "11":
                    result = MaterialColorEnum.Gold;
                    break;
                case "12":
                    result = MaterialColorEnum.Pink;
                    break;
                case "13":
                    result = MaterialColorEnum.LightBlue;
                    break;
                case "14":
                    result = MaterialColorEnum.LightGreen;
                    break;
                case "99":
                    result = MaterialColorEnum.Undefined;
                    break;
                default:
                    result = MaterialColorEnum.Invalid;
                    break;
            }
            return result;
        }

        private MaterialTypeEnum GetLabelType(byte[] responseByte) {
            var materialType = MaterialTypeEnum.Invalid;
            int value = -1;
            try {
                // Only the single character at index 15 is parsed. A non-digit is caught and
                // leaves -1, which maps to Invalid.
                value = int.Parse(Encoding.ASCII.GetString(new byte[] { responseByte[15] }));
            } catch (Exception ex) {
                PLog.VT("Error in GetLabelType, " + ex.Message + "," + ex.StackTrace);
            }
            // The digits map as 0 Consecutive, 1 GeneralDieCutting, 2 PreCut, 3 FType and 4 Wrap.
            // Any other digit gives Invalid.
            switch (value) {
                case 0:
                    materialType = MaterialTypeEnum.Consecutive;
                    break;
                case 4:
                    materialType = MaterialTypeEnum.Wrap;
                    break;
                case 2:
                    materialType = MaterialTypeEnum.PreCut;
                    break;
                case 3:
                    materialType = MaterialTypeEnum.FType;
                    break;
                case 1:
                    materialType = MaterialTypeEnum.GeneralDieCutting;
                    break;
                default:
                    materialType = MaterialTypeEnum.Invalid;
                    break;
            }
            return materialType;
        }

        /// <summary>
        /// To ensure / validate the length of the byte array received from the machine. For example Name will need a max value
        /// of 16 bytes. Use this to check if byte length has been exceeded and print big error.
        /// </summary>
        /// <param name="minLength">Usually the output byte length - 1</param>
        /// <returns></returns>
        private bool IsResponseBytesLengthValid(int minLength) {
            // This never returns false: a short reply throws LanrotorException, so callers'
            // if-checks always pass when execution reaches them.
            bool isValid = true;
            // A length equal to minLength passes. For example, DS needs 18 bytes, so a 17-byte
            // reply prints its length and throws.
            if (ResponseByte.Length < minLength) {
                isValid = false;
                Console.WriteLine("Response length is:" + ResponseByte.Length);
                throw new LanrotorException("Response byte length returned from printer error");
            }
            return isValid;
        }

        public PIResponse PIResponseParse() {
            var PIResponse = new PIResponse();
            if (IsResponseBytesLengthValid(10)) {
                // The raw ASCII slice is kept as text without parsing.
                string piValue = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8));
                PIResponse.Info = piValue;
            }

            return PIResponse;
        }


        public GAResponse GAResponseParse() {
            var GAResponse = new GAResponse();
            if (IsResponseBytesLengthValid(12)) {
                // The article number is the ASCII slice from index 4 to 11, kept as text.
                string value = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 11));
                GAResponse.ArticleNumber = value;
            }

            return GAResponse;
        }

        public HLResponse HLResponseParse() {
            var HLResponse = new HLResponse();
            if (IsResponseBytesLengthValid(9)) {
                // Bytes 4, 5, 7 and 8 are read, and byte 6 is skipped.
                string value = Encoding.ASCII.GetString(new byte[] { ResponseByte[4], ResponseByte[5], ResponseByte[7], ResponseByte[8] });
                // The first character is the sign: '0' means '+', and any other character means
                // '-'.
                string minus = (value.Substring(0, 1) == "0") ? "+" : "-";
                // The remaining three characters follow the sign: "0123" gives "+123", and "1045"
                // gives "-045".
                HLResponse.CalibrationValue = minus + value.Substring(1, 1)
                    + value.Substring(2, 1)
                    + value.Substring(3, 1);
            }

            return HLResponse;
        }

        public GOResponse GOResponseParse() {
            var GOResponse = new GOResponse();
            if (IsResponseBytesLengthValid(6)) {
                // Bytes 4 and 5 form a two-character string that is kept unparsed.
                string value = Encoding.ASCII.GetString(new byte[] { ResponseByte[4], ResponseByte[5] });
                GOResponse.OptocouplerCalibrationValue = value;
            }

            return GOResponse;
        }
        #endregion


    }
}
