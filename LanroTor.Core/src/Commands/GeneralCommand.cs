/*
 * Builds a command with no parameters whose bytes are the ASCII text "{" + name + "|}", so "XT"
 * gives "{XT|}". A null name throws LanrotorException.
 */
using System.Text;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands
{
    public class GeneralCommand: AbstractCommand
    {
        public GeneralCommand(string name)
        {
            Name = name;
            Data = ConstructData(name);
        }

        private byte[] ConstructData(string name)
        {
            if (name == null)
            {
                throw new LanrotorException("Invalid command name");
            }

            byte[] cmdData = DataTransferHelper.MergeByteArray(
                        Encoding.ASCII.GetBytes("{" + name + "|}")
                    );
            return cmdData;
        }
    }
}
