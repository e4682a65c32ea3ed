// Stands in for the LanroTor BLE module, the printer behind it and the Android bitmap: answers each frame as the protocol describes.
using System.Text;
using LanroTor.Core.Commands;
using LanroTor.Core.Firmware;
using LanroTor.Core.Printers;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.Printers.Status;
using Valrenia.POVX.Storage.Core;

namespace LanroTor.Core.Tests
{
    /// <summary>
    /// Answers each command at once with a completed task and records it in Sent. The reply comes
    /// from Reply when that is set, otherwise from Default.
    /// </summary>
    public class SimModule : LanrotorAbstractConnectionModule
    {
        /// <summary>
        /// Sent is locked on every add and read, since a test may read Names while the printer is
        /// still sending commands.
        /// </summary>
        public readonly List<AbstractCommand> Sent = new List<AbstractCommand>();
        public byte TypeCode = 0x02;
        public byte Status;
        /// <summary>
        /// 8 × 5000 = 40000, which Ds writes as the three bytes 0x00, 0x9C and 0x40.
        /// </summary>
        public int LengthDots = 8 * 5000;
        /// <summary>
        /// While this is above zero, each SG reply uses one up and sets bit 0x40 in its status
        /// byte.
        /// </summary>
        public int ValidationErrors;
        /// <summary>
        /// Added to the byte seven from the end of an SG command to form the serial byte echoed
        /// back.
        /// </summary>
        public byte SerialShift;
        public string DtReply = "{DT;0500,01,00,0|}";
        /// <summary>
        /// Commands named here are still recorded in Sent but get no response.
        /// </summary>
        public readonly HashSet<string> Silent = new HashSet<string>();
        /// <summary>
        /// When set, this replaces Default for every command, and returning null means no response.
        /// </summary>
        public Func<AbstractCommand, byte[]> Reply;

        public SimModule() { MTU = 182; }

        public override string Address => "C0:FF:EE:00:00:01";
        public override bool IsConnected => true;
        public override bool IsConnectionStateChanging => false;
        public override bool CanSendData => true;
        public override bool IsBusy => false;
        public override bool LastCommandWasHandshake => false;
        public override void StartConnect() { }
        public override void DisConnect() { }

        /// <summary>
        /// Copies the names under the lock, so callers enumerate a snapshot and not the live list.
        /// </summary>
        public IEnumerable<string> Names { get { lock (Sent) return Sent.Select(c => c.Name).ToList(); } }

        public override Task<LanroTorResponse> SendCommandAsync(AbstractCommand command) => Task.FromResult(Answer(command));

        public override Task<LanroTorResponse> SendParameterCommandAsync(ParameterizedCommand command, bool isHandshake = false) => Task.FromResult(Answer(command));

        public override Task<LanroTorResponse> SendFWPackageAsync(AbstractCommand command) => Task.FromResult(Answer(command));

        private LanroTorResponse Answer(AbstractCommand command)
        {
            // The command is recorded before any reply is built, so unanswered and silenced
            // commands still appear in Sent.
            lock (Sent) Sent.Add(command);
            byte[] reply = Reply != null ? Reply(command) : Default(command);
            if (reply == null || Silent.Contains(command.Name))
                return null;
            // The response name is bytes 1 and 2 of the reply read as ASCII, for example DS for a
            // Ds reply.
            return new LanroTorResponse(reply) { Name = Encoding.ASCII.GetString(reply, 1, 2) };
        }

        private byte[] Default(AbstractCommand command)
        {
            switch (command.Name)
            {
                case "SG":
                    byte status = Status;
                    if (ValidationErrors > 0) { ValidationErrors--; status |= 0x40; }
                    // With a SerialShift of zero, the serial byte from the command is echoed
                    // unchanged.
                    return Ds(status, (byte)(command.Data[command.Data.Length - 7] + SerialShift));
                case "DS":
                    return Ds(Status, 0);
                case "DT":
                    return Encoding.ASCII.GetBytes(DtReply);
                case "DB":
                    return new byte[] { (byte)'{', (byte)'D', (byte)'B', (byte)';', 0x01, (byte)',', 0x10, (byte)'|', (byte)'}' };
                default:
                    return Encoding.ASCII.GetBytes("{" + command.Name + "|}");
            }
        }

        public byte[] Ds(byte status, byte serial)
        {
            // The reply is 20 bytes: the type code, status, serial, three length bytes, two zero
            // bytes and the fixed 0x03, 0xC0 pair, with commas between the fields.
            return new byte[] { (byte)'{', (byte)'D', (byte)'S', (byte)';', TypeCode, (byte)',', status, (byte)',', serial,
                (byte)(LengthDots >> 16), (byte)(LengthDots >> 8), (byte)LengthDots, (byte)',', 0x00, 0x00, (byte)',', 0x03, 0xC0, (byte)'|', (byte)'}' };
        }

        public static byte[] Fw(byte cmd, string data)
        {
            byte[] body = Encoding.ASCII.GetBytes(data);
            // An 8-byte header holds the body length in byte 3 and the command at index 6,
            // followed by the body and a 3-byte trailer. So an empty body gives an 11-byte frame.
            return new byte[] { 0x7B, 0x46, 0x00, (byte)body.Length, 0x00, 0x00, cmd, 0x00 }.Concat(body).Concat(new byte[] { 0x00, 0x7C, 0x7D }).ToArray();
        }
    }

    public class SimPrinter : LanrotorAbstractPrinter
    {
        /// <summary>
        /// Pairs the module with an AlwaysConnectedConnectionManager for its address, then sets
        /// _status to a SimStatus once the base constructor has run.
        /// </summary>
        public SimPrinter(SimModule module, string name = "TMGO 100") : base(module, new AlwaysConnectedConnectionManager(module.Address))
        {
            Name = name;
            _status = new SimStatus(this);
        }

        public override IPrinterSerializer PrinterSerializer => null;
    }

    public class SimStatus : LanrotorAbstractStatus
    {
        public SimStatus(LanrotorAbstractPrinter printer) : base(printer) { }

        public override bool SetNotify(string id, bool notify) => false;
    }

    public class SimBitmap : AbstractBitmap
    {
        private int[] pixels;

        /// <summary>
        /// Pixels are stored row by row at y × width + x. Dark pixels get 0xFF000000 and all others
        /// get -1, which is 0xFFFFFFFF.
        /// </summary>
        public SimBitmap(int width, int height, Func<int, int, bool> dark)
        {
            Width = width;
            Height = height;
            pixels = new int[width * height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    pixels[y * width + x] = dark(x, y) ? unchecked((int)0xFF000000) : -1;
        }

        public override int GetPixel(int x, int y) => pixels[y * Width + x];

        /// <summary>
        /// Copies a width × height block starting at (x, y) into target from offset, using width as
        /// the row stride.
        /// </summary>
        public override bool GetPixels(int[] target, int offset, int x, int y, int width, int height)
        {
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    target[offset + j * width + i] = GetPixel(x + i, y + j);
            return true;
        }

        public override void ReviseHeight() { }
        public override void AddWhiteFromLeft(int whiteColumnsLeftAdd) => throw new NotSupportedException();
        public override void AddWhiteFromBottom(int xoffset) => throw new NotSupportedException();
        public override void DeleteWhiteFromLeft(int whiteColumnsLeftDelete) => throw new NotSupportedException();
        public override void Merge(AbstractBitmap abstractBitmap) => throw new NotSupportedException();
        public override AbstractBitmap HorizontalMirror() => throw new NotSupportedException();
        public override void Dispose() { }
    }
}
