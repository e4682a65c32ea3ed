/*
 * Parameter data for the RL command. Value is H, an ASCII comma, then L, joined once in the
 * constructor, so reassigning H or L later does not rebuild Value.
 */
using System.Text;
using Valrenia.POVX.Logs;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands
{
    public class RLParameterData: AbstractParameterData
    {
        public byte[] H { get; set; }
        public byte[] L { get; set; }

        public RLParameterData(byte[] h, byte[] l)
        {
            H = h;
            L = l;
            Name = "RL";
            Value = DataTransferHelper.MergeByteArray(
                H,
                Encoding.ASCII.GetBytes(","),
                L
                );
        }
    }
}
