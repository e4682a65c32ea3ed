/*
 * A class with only an empty public constructor and no other members.
 */
namespace LanroTor.Core.Utils
{
    public class Int24Helper
    {
        public Int24Helper()
        {
        }
    }
}
