// Stands in for a LanroTor TM GO label printer on the BLE radio: advertises its status and answers the frames written to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Bluetooth;
using AndroidHost.Radio;
using Java.Util;

namespace LanroTorPrinterDevice
{
    /// <summary>
    /// One frame the printer took in, in the order received.
    /// </summary>
    public class ReceivedFrame
    {
        public string Name { get; set; }
        public byte[] Bytes { get; set; }
        /// <summary>
        /// For SG: the serial sent, whether the checksum and the compressed data held, the strip's
        /// width (dots across the head) and height (columns along the tape) and its dark dots.
        /// </summary>
        public byte Serial { get; set; }
        public bool Valid { get; set; } = true;
        public int Width { get; set; }
        public int Height { get; set; }
        public int DarkDots { get; set; }
        /// <summary>
        /// For firmware frames: the command byte.
        /// </summary>
        public byte FirmwareCommand { get; set; }
    }

    public class LanroTorPrinterDevice : SimulatedBleDevice
    {
        public static readonly UUID ServiceUuid = UUID.FromString("569a1101-b87f-490c-92cb-11ba5ea5167c");
        public static readonly UUID WriteUuid = UUID.FromString("569a2001-b87f-490c-92cb-11ba5ea5167c");
        public static readonly UUID NotifyUuid = UUID.FromString("569a2000-b87f-490c-92cb-11ba5ea5167c");
        public static readonly UUID ClientConfigurationUuid = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        private readonly object sync = new object();
        private readonly List<byte> buffer = new List<byte>();
        private readonly List<ReceivedFrame> frames = new List<ReceivedFrame>();
        private readonly List<byte> flash = new List<byte>();
        private byte lastSerial;
        private int lastColumns;
        private bool updateComplete;
        private bool rebootAfterReply;

        public LanroTorPrinterDevice(string address, string name = "TMGO 3000") : base(address, name)
        {
            MaxMtu = 185;
        }

        public event EventHandler<ReceivedFrame> FrameReceived;

        #region State

        public string ModelName { get; set; } = "TMGO01";
        /// <summary>
        /// Twelve characters, sent in three groups of four.
        /// </summary>
        public string SerialNumber { get; set; } = "LT2412004200";
        public int FirmwareVersion { get; set; } = 0x0110;
        public bool BootMode { get; private set; }
        public string FactoryDate { get; set; } = "2024,03,15";

        /// <summary>
        /// Material: width in mm, die-cut or consecutive, what is left (in 1/8 mm, or labels),
        /// colour codes, article number and name.
        /// </summary>
        public int MaterialWidthMm { get; set; } = 12;
        public bool DieCut { get; set; }
        public int MaterialLeft8thMm { get; set; } = 8 * 8000;
        public int LabelsLeft { get; set; } = 500;
        public string PaperColor { get; set; } = "01";
        public string RibbonColor { get; set; } = "00";
        public string ArticleNumber { get; set; } = "0812345";
        public string MaterialName { get; set; } = "WT22DO";

        public bool CabinOpen { get; set; }
        public bool InvalidMaterial { get; set; }
        public bool ScissorsError { get; set; }
        public bool CancelPressed { get; set; }
        public bool AdapterInUse { get; set; } = true;
        public bool LiBatteryInUse { get; set; }
        public int BatteryPercent { get; set; } = 80;

        public int AutoPowerOffTime { get; set; } = 300;
        public int FixedFeedLength { get; set; } = 100;
        public int Calibration { get; set; } = 42;
        /// <summary>
        /// Running hours: total, on DC, on Li battery, on AA batteries.
        /// </summary>
        public int[] RunningHours { get; set; } = { 42, 30, 10, 2 };
        public string LanguageCode { get; set; } = "00";

        public int PrintedColumns { get; private set; }
        public int FedColumns { get; private set; }
        public int Cuts { get; private set; }
        public int TestPrints { get; private set; }

        /// <summary>
        /// Fault setting: frames with these names are taken in but their answers are lost.
        /// </summary>
        public HashSet<string> LostReplies { get; } = new HashSet<string>();

        /// <summary>
        /// Fault setting: the next this many firmware data packages are answered with "repeat".
        /// </summary>
        public int RefusePackages { get; set; }

        public IReadOnlyList<byte> FlashedFirmware
        {
            get
            {
                lock (sync)
                {
                    return flash.ToList();
                }
            }
        }

        public IReadOnlyList<ReceivedFrame> Frames
        {
            get
            {
                lock (sync)
                {
                    return frames.ToList();
                }
            }
        }

        #endregion

        /// <summary>
        /// Takes one connection at a time.
        /// </summary>
        public override bool Connectable
        {
            get { return base.Connectable && Links.Count == 0; }
            set { base.Connectable = value; }
        }

        public override IList<BluetoothGattService> Services
        {
            get
            {
                var service = new BluetoothGattService(ServiceUuid, GattServiceType.Primary);
                service.AddCharacteristic(new BluetoothGattCharacteristic(WriteUuid, GattProperty.Write | GattProperty.WriteNoResponse, GattPermission.Write));
                var notify = new BluetoothGattCharacteristic(NotifyUuid, GattProperty.Notify, GattPermission.Read);
                notify.AddDescriptor(new BluetoothGattDescriptor(ClientConfigurationUuid, GattPermission.Read | GattPermission.Write));
                service.AddCharacteristic(notify);
                return new List<BluetoothGattService> { service };
            }
        }

        /// <summary>
        /// Manufacturer data: error bits, power bits (bit 6: not connectable), battery, article
        /// number as BCD after an F, then two type bits and 14 bits of material left (mm, or
        /// labels for die-cut).
        /// </summary>
        public override byte[] GetAdvertisement()
        {
            var data = new byte[9];
            data[0] = (byte)((ScissorsError ? 1 : 0) | (CabinOpen ? 2 : 0) | (InvalidMaterial ? 4 : 0));
            data[1] = (byte)((AdapterInUse ? 1 : 0) | (LiBatteryInUse ? 2 : 0) | (Connectable ? 0 : 0x40));
            data[2] = (byte)BatteryPercent;
            var bcd = ("F" + ArticleNumber).PadRight(8, '0');
            for (int i = 0; i < 4; i++)
            {
                data[3 + i] = Convert.ToByte(bcd.Substring(i * 2, 2), 16);
            }
            int left = Math.Min(DieCut ? LabelsLeft : MaterialLeft8thMm / 8, 0x3FFF);
            data[7] = (byte)((DieCut ? 0xC0 : 0x80) | (left >> 8));
            data[8] = (byte)left;
            return BuildAdvertisement(data);
        }

        protected override void OnConnected(GattLink link)
        {
            lock (sync)
            {
                buffer.Clear();
            }
        }

        /// <summary>
        /// Writes come in MTU-sized pieces; a frame is handled once all of it is there.
        /// </summary>
        protected override void OnWrite(GattLink link, UUID characteristic, byte[] value)
        {
            if (!characteristic.Equals(WriteUuid))
            {
                return;
            }
            while (true)
            {
                ReceivedFrame frame;
                byte[] reply;
                lock (sync)
                {
                    buffer.AddRange(value);
                    value = new byte[0];
                    var bytes = buffer.ToArray();
                    int length = FrameLength(bytes);
                    if (length == 0)
                    {
                        return;
                    }
                    var frameBytes = bytes.Take(length).ToArray();
                    buffer.RemoveRange(0, length);
                    frame = new ReceivedFrame { Bytes = frameBytes };
                    reply = frameBytes[1] == 'F' ? HandleFirmware(frame) : HandleCommand(frame);
                    frames.Add(frame);
                }
                FrameReceived?.Invoke(this, frame);
                if (reply != null && !LostReplies.Contains(frame.Name))
                {
                    link.Notify(NotifyUuid, reply);
                }
                if (rebootAfterReply)
                {
                    rebootAfterReply = false;
                    System.Threading.Tasks.Task.Delay(200).ContinueWith(_ => DropLinks());
                }
            }
        }

        /// <summary>
        /// The length of the complete frame at the start of the buffer, 0 while it is incomplete.
        /// Bytes before a frame start are dropped.
        /// </summary>
        private int FrameLength(byte[] bytes)
        {
            int start = Array.IndexOf(bytes, (byte)'{');
            if (start < 0)
            {
                buffer.Clear();
                return 0;
            }
            if (start > 0)
            {
                buffer.RemoveRange(0, start);
                bytes = bytes.Skip(start).ToArray();
            }
            if (bytes.Length < 4)
            {
                return 0;
            }
            if (bytes[1] == 'F')
            {
                int total = 8 + (bytes[2] << 8 | bytes[3]) + 3;
                return bytes.Length >= total ? total : 0;
            }
            if (bytes[1] == 'S' && bytes[2] == 'G' && bytes.Length > 26)
            {
                int dataEnd = DecodeStrip(bytes, out _, out _);
                if (dataEnd >= 0)
                {
                    return dataEnd > 0 && bytes.Length >= dataEnd + 7 ? dataEnd + 7 : 0;
                }
            }
            bool ends = bytes[bytes.Length - 2] == '|' && bytes[bytes.Length - 1] == '}';
            return ends ? bytes.Length : 0;
        }

        #region Label commands

        private byte[] HandleCommand(ReceivedFrame frame)
        {
            var bytes = frame.Bytes;
            int nameEnd = Array.FindIndex(bytes, 1, b => b == ';' || b == '|');
            var name = Encoding.ASCII.GetString(bytes, 1, nameEnd - 1);
            frame.Name = name;
            if (BootMode)
            {
                return null;
            }
            // "{NN;value|}" or "{NN|}"
            var value = bytes[nameEnd] == ';' ? bytes.Skip(nameEnd + 1).Take(bytes.Length - nameEnd - 3).ToArray() : new byte[0];
            var text = Encoding.ASCII.GetString(value);
            switch (name)
            {
                case "WO":
                    lastSerial = 0;
                    return Reply("WO", Encoding.ASCII.GetBytes(ModelName.PadRight(6).Substring(0, 6) + ","),
                        new[] { (byte)(FirmwareVersion >> 8), (byte)',', (byte)FirmwareVersion });
                case "SG":
                    return PrintStrip(frame);
                case "DS":
                    return StatusReply(lastSerial, lastColumns, false);
                case "DT":
                    return Reply("DT", $"{(DieCut ? LabelsLeft : 0):D4},{PaperColor},{RibbonColor},{(DieCut ? 1 : 0)}");
                case "XT":
                    lastSerial = 0;
                    Cuts++;
                    return Reply("XT");
                case "MP":
                    FeedColumns(int.Parse(text.Replace(",", "")));
                    return Reply("MP");
                case "ZZ":
                    FeedColumns(FixedFeedLength);
                    return Reply("ZZ");
                case "PD":
                    TestPrints++;
                    return Reply("PD");
                case "C":
                    return null;
                case "DB":
                    return Reply("DB", new[] { (byte)(FirmwareVersion >> 8), (byte)',', (byte)FirmwareVersion });
                case "DH":
                    return Reply("DH", "5");
                case "DP":
                    return Reply("DP", MaterialName);
                case "PC":
                    return Reply("PC", FactoryDate);
                case "PB":
                    return Reply("PB", "M" + ModelNumber.Substring(0, 3) + "," + ModelNumber.Substring(3, 4));
                case "PN":
                    return Reply("PN", $"{SerialNumber.Substring(0, 4)},{SerialNumber.Substring(4, 4)},{SerialNumber.Substring(8, 4)}");
                case "PA":
                    var half = ModelName.PadRight(20).Substring(text == "01" ? 10 : 0, 10);
                    return Reply("PA", text + "," + half);
                case "PT":
                    return Reply("PT", $"{text},{RunningHours[int.Parse(text)]:D2}:00:00");
                case "PS":
                    return CounterReply(value[0]);
                case "PI":
                    return Reply("PI", (int.Parse(text) % 100).ToString("D4"));
                case "SZ":
                    FixedFeedLength = int.Parse(text);
                    return Reply("SZ");
                case "GZ":
                    return Reply("GZ", FixedFeedLength.ToString("D4"));
                case "ST":
                    AutoPowerOffTime = int.Parse(text);
                    return Reply("ST");
                case "GT":
                    return Reply("GT", AutoPowerOffTime.ToString("D4"));
                case "DO":
                    Calibration = int.Parse(text);
                    return Reply("DO");
                case "GO":
                    return Reply("GO", Calibration.ToString("D2"));
                case "DE":
                    LanguageCode = text;
                    return Reply("DE");
                case "GL":
                    return Reply("GL", LanguageCode);
                case "GA":
                    return Reply("GA", ArticleNumber);
                case "SN":
                    SerialNumber = text.Replace(",", "");
                    return Reply("SN");
                default:
                    return null;
            }
        }

        public string ModelNumber { get; set; } = "3000100";

        /// <summary>
        /// Checks and prints one SG strip; the answer is a DS status echoing the strip's serial,
        /// with the validation bit set when the checksum or the data does not hold.
        /// </summary>
        private byte[] PrintStrip(ReceivedFrame frame)
        {
            var bytes = frame.Bytes;
            int end = bytes.Length - 7;
            frame.Serial = bytes[end];
            int dataEnd = DecodeStrip(bytes, out var width, out var pixels);
            frame.Width = width;
            frame.Height = int.Parse(Encoding.ASCII.GetString(bytes, 19, 4));
            int sum = frame.Serial;
            for (int i = 26; i < end; i++)
            {
                sum += bytes[i];
            }
            byte high = (byte)((sum >> 8) & 0xFF);
            if (high < 0x80)
            {
                high += 0x80;
            }
            frame.Valid = dataEnd == end && bytes[end + 2] == high && bytes[end + 4] == (byte)sum;
            if (!frame.Valid)
            {
                return StatusReply(frame.Serial, 0, true);
            }

            frame.DarkDots = pixels.Count(p => p);
            lastSerial = frame.Serial;
            lastColumns = frame.Height;
            PrintedColumns += frame.Height;
            if (!DieCut)
            {
                MaterialLeft8thMm = Math.Max(0, MaterialLeft8thMm - frame.Height);
            }
            return StatusReply(frame.Serial, frame.Height, false);
        }

        /// <summary>
        /// Decodes the run-length data of an SG frame (rows of W dots, one per column of tape)
        /// and returns where the data ends, 0 if more bytes are needed, -1 if it is not valid.
        /// </summary>
        private static int DecodeStrip(byte[] bytes, out int width, out List<bool> pixels)
        {
            pixels = new List<bool>();
            width = 0;
            if (bytes.Length < 26 || !int.TryParse(Encoding.ASCII.GetString(bytes, 14, 4), out width)
                || !int.TryParse(Encoding.ASCII.GetString(bytes, 19, 4), out int height) || width <= 0)
            {
                return -1;
            }
            int i = 26;
            List<bool> previous = null;
            for (int row = 0; row < height; row++)
            {
                if (i + 2 > bytes.Length)
                {
                    return 0;
                }
                var current = new List<bool>(width);
                if (bytes[i] == 0xAA && bytes[i + 1] == 0xAA)
                {
                    if (previous == null)
                    {
                        return -1;
                    }
                    current.AddRange(previous);
                    i += 2;
                }
                else if (bytes[i] == 0xAA && bytes[i + 1] == 0x55)
                {
                    i += 2;
                    while (current.Count < width)
                    {
                        if (i >= bytes.Length)
                        {
                            return 0;
                        }
                        byte b = bytes[i++];
                        bool dark = (b & 0x80) != 0;
                        int run = b & 0x7F;
                        if (run == 0x7F && current.Count + run < width)
                        {
                            if (i >= bytes.Length)
                            {
                                return 0;
                            }
                            if (((bytes[i] & 0x80) != 0) == dark)
                            {
                                run += bytes[i++] & 0x7F;
                            }
                        }
                        current.AddRange(Enumerable.Repeat(dark, run));
                    }
                    if (current.Count != width)
                    {
                        return -1;
                    }
                }
                else
                {
                    if (i + width / 8 > bytes.Length)
                    {
                        return 0;
                    }
                    for (int k = 0; k < width; k++)
                    {
                        current.Add((bytes[i + k / 8] & (0x80 >> (k % 8))) != 0);
                    }
                    i += width / 8;
                }
                pixels.AddRange(current);
                previous = current;
            }
            return i;
        }

        private void FeedColumns(int columns)
        {
            FedColumns += columns;
            if (!DieCut)
            {
                MaterialLeft8thMm = Math.Max(0, MaterialLeft8thMm - columns);
            }
        }

        /// <summary>
        /// DS: type code, status bits, serial, length left (24 bits, 1/8 mm), columns left,
        /// width (1/80 mm).
        /// </summary>
        private byte[] StatusReply(byte serial, int columns, bool validationError)
        {
            byte status = (byte)((ScissorsError ? 0x01 : 0) | (CabinOpen ? 0x02 : 0) | (!DieCut && MaterialLeft8thMm == 0 ? 0x04 : 0)
                | (CancelPressed ? 0x08 : 0) | (InvalidMaterial ? 0x10 : 0) | (BatteryPercent < 10 && !AdapterInUse ? 0x20 : 0)
                | (validationError ? 0x40 : 0));
            int left = DieCut ? 0 : MaterialLeft8thMm;
            int width = MaterialWidthMm * 80;
            return Reply("DS", new[]
            {
                TypeCode(MaterialWidthMm), (byte)',', status, (byte)',', serial,
                (byte)(left >> 16), (byte)(left >> 8), (byte)left, (byte)',',
                (byte)(columns >> 8), (byte)columns, (byte)',', (byte)(width >> 8), (byte)width
            });
        }

        private static byte TypeCode(int widthMm)
        {
            int[] widths = { 6, 10, 12, 14, 18, 22, 24, -1, 26, 28, 32, 36, 40, 16 };
            int code = Array.IndexOf(widths, widthMm);
            return (byte)(code < 0 ? 0x07 : code);
        }

        /// <summary>
        /// PS: the counter selected by the index byte, as digit groups.
        /// </summary>
        private byte[] CounterReply(byte index)
        {
            string x = "0000", y = "0000", z = "00";
            switch (index)
            {
                case 0:
                    int total = (PrintedColumns + FedColumns) / 8;
                    x = (total / 10000).ToString("D4");
                    y = (total % 10000).ToString("D4");
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    int v = index == 1 ? Frames.Count(f => f.Name == "SG" && f.Valid) : index == 3 ? Cuts : index == 2 ? 1 : 0;
                    x = "00" + (v / 10000).ToString("D2");
                    y = (v % 10000).ToString("D4");
                    break;
                case 9:
                case 10:
                case 11:
                    double volts = index == 9 ? 12.0 : index == 10 ? 4.5 : 3.7;
                    x = "00" + ((int)volts).ToString("D2");
                    y = "00" + ((int)Math.Round(volts * 100) % 100).ToString("D2");
                    z = index == 9 ? "00" : BatteryPercent.ToString("D2");
                    break;
            }
            return Reply("PS", new[] { index, (byte)',' }.Concat(Encoding.ASCII.GetBytes($"{x},{y},{z}")).ToArray());
        }

        private static byte[] Reply(string name, string value = null)
        {
            return Reply(name, value == null ? null : Encoding.ASCII.GetBytes(value));
        }

        private static byte[] Reply(string name, params byte[][] values)
        {
            var reply = new List<byte>(Encoding.ASCII.GetBytes("{" + name));
            if (values != null && values.Length > 0 && values[0] != null)
            {
                reply.Add((byte)';');
                foreach (var v in values)
                {
                    reply.AddRange(v);
                }
            }
            reply.AddRange(Encoding.ASCII.GetBytes("|}"));
            return reply.ToArray();
        }

        #endregion

        #region Firmware

        /// <summary>
        /// Firmware frames: 7B 46, data length, 00 00, command, 00, data, checksum (low byte of
        /// the sum of all bytes before it), 7C 7D. The answer has the same shape.
        /// </summary>
        private byte[] HandleFirmware(ReceivedFrame frame)
        {
            var bytes = frame.Bytes;
            frame.Name = "FW";
            byte command = bytes[6];
            frame.FirmwareCommand = command;
            var data = bytes.Skip(8).Take(bytes.Length - 11).ToArray();
            int sum = 0;
            for (int i = 0; i < bytes.Length - 3; i++)
            {
                sum += bytes[i];
            }
            frame.Valid = (byte)sum == bytes[bytes.Length - 3];

            switch (command)
            {
                case 0x00:
                    var mode = BootMode ? "BOOT1V" : "GT3000";
                    return FirmwareReply(0x00, Encoding.ASCII.GetBytes(mode + SerialNumber));
                case 0x0F:
                    if (BootMode)
                    {
                        return FirmwareReply(0x11);
                    }
                    BootMode = true;
                    rebootAfterReply = true;
                    return FirmwareReply(0x10);
                case 0x09:
                    if (!BootMode)
                    {
                        return FirmwareReply(0x07);
                    }
                    flash.Clear();
                    updateComplete = false;
                    return FirmwareReply(0x08);
                case 0x0A:
                    if (!BootMode)
                    {
                        return FirmwareReply(0x0D);
                    }
                    if (!frame.Valid || RefusePackages > 0)
                    {
                        RefusePackages = Math.Max(0, RefusePackages - 1);
                        frame.Valid = false;
                        return FirmwareReply(0x06);
                    }
                    flash.AddRange(data);
                    return FirmwareReply(0x0C);
                case 0x0B:
                    int flashSum = flash.Sum(b => b) & 0xFFFF;
                    bool match = BootMode && data.Length >= 18 && ((data[4] << 8) | data[5]) == flashSum
                        && Encoding.ASCII.GetString(data, 6, 12) == SerialNumber;
                    if (!match)
                    {
                        return FirmwareReply(0x0D);
                    }
                    FirmwareVersion = (data[0] << 8) | data[1];
                    updateComplete = true;
                    return FirmwareReply(0x0B);
                case 0x0E:
                    if (!BootMode || !updateComplete)
                    {
                        return FirmwareReply(0x13);
                    }
                    BootMode = false;
                    rebootAfterReply = true;
                    return FirmwareReply(0x12);
                default:
                    return FirmwareReply(0x07);
            }
        }

        private static byte[] FirmwareReply(byte command, byte[] data = null)
        {
            data ??= new byte[0];
            var reply = new List<byte> { 0x7B, 0x46, (byte)(data.Length >> 8), (byte)data.Length, 0x00, 0x00, command, 0x00 };
            reply.AddRange(data);
            reply.Add((byte)reply.Sum(b => b));
            reply.Add(0x7C);
            reply.Add(0x7D);
            return reply.ToArray();
        }

        #endregion
    }
}
