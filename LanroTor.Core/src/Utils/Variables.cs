/*
 * Holds a single static flag whose one value all callers share.
 */
namespace LanroTor.Core.Utils
{
    public class Variables
    {
        public static bool LastCutAfter { get; set; }
    }
}
