/*
 * Frames a named command and its parameter into the bytes {NAME;value|} when it is constructed. It
 * then sends them through a connection module, which can also ask for the bytes split into
 * MTU-sized chunks. The isHandshake flag chosen at construction is passed along on every send.
 */
using System.Threading.Tasks;
using LanroTor.Core.Printers;
using LanroTor.Core.Printers.Responses;
using LanroTor.Core.Utils;
using Valrenia.POVX.Logs;

namespace LanroTor.Core.Commands
{
    public class ParameterizedCommand : AbstractCommand
    {
        private readonly bool isHandshake;

        public AbstractParameterData ParameterData { get; set; }

        public ParameterizedCommand(string name, AbstractParameterData parameterData, bool isHandshake = false) : base()
        {
            Name = name;
            ParameterData = parameterData;
            this.isHandshake = isHandshake;

            // The wire bytes are built once here from the arguments; a null name throws
            // LanrotorException before any bytes are built.
            Data = ConstructCompleteCommand(name, parameterData);
        }

        public override Task<LanroTorResponse> ExecuteAsync(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule)
        {
            return lanrotorAbstractConnectionModule.SendParameterCommandAsync(this, isHandshake);
        }

        public byte[][] SplitToChunks(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule)
        {
            // Only SG commands have their full byte content logged before chunking.
            if (Name == "SG")
            {
                PLog.VT(Utils.DataTransferHelper.GetStringofBytes(Data));
            }
            return ChunkArray(Data, lanrotorAbstractConnectionModule.MTU);
        }

        private byte[][] ChunkArray(byte[] data, int dataOneTime)
        {
            var length = data.Length;
            // The chunk count is the length divided by the chunk size, rounded up. For example, 45
            // bytes with a size of 20 give 3 chunks starting at 0, 20 and 40, and empty data gives
            // no chunks.
            var cunks = length / dataOneTime + (length % dataOneTime == 0 ? 0 : 1);
            byte[][] ret = new byte[cunks][];
            for (int i = 0; i < length; i += dataOneTime)
            {
                ret[i / dataOneTime] = DataTransferHelper.SubArray(data, i, i + dataOneTime);
            }
            return ret;
        }

        private byte[] ConstructCompleteCommand(string name, AbstractParameterData parameterData)
        {
            if (name == null)
            {
                throw new LanrotorException("Invalid command name");
            }

            return Construct(name, parameterData);
        }

        private byte[] Construct(string name, AbstractParameterData parameterData)
        {
            // For name PD and value "01" this yields the bytes of {PD;01|}.
            var head = System.Text.Encoding.ASCII.GetBytes("{" + name + ";");
            var tail = System.Text.Encoding.ASCII.GetBytes("|}");
            return DataTransferHelper.MergeByteArray(head, parameterData.Value, tail);
        }
    }
}
