/*
 * Holds a two-byte app revision as a high and a low byte. The parameter value sends the two bytes
 * around an ASCII comma, and GetHumanAppRev turns them into a decimal string.
 */
using System.Data;
using System.Text;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands
{
    public class WOParameterData : AbstractParameterData
    {
        public byte APP_REVH { get; set; }

        public byte APP_REVL { get; set; }

        public WOParameterData(byte lH, byte lL)
        {
            APP_REVH = lH;
            APP_REVL = lL;
            Name = "WO";
            // Each byte goes out as its raw value rather than as ASCII digits.
            Value = DataTransferHelper.MergeByteArray(new byte[] { APP_REVH }, Encoding.ASCII.GetBytes(","), new byte[] { APP_REVL });
        }

        public string GetHumanAppRev()
        {
            // Combines the high and low bytes as H*256+L, so H=1, L=5 gives "261".
            return (APP_REVH * 256 + APP_REVL).ToString();
        }
    }
}
