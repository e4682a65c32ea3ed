/*
 * An immutable discovery result carrying an address, a manual-cutter flag that defaults to false,
 * and a status logic id that defaults to null.
 */
namespace Valrenia.POVX.Discovery
{
    public class DummyResult : IDiscoveryResult
    {
        public string Address { get; }

        public bool ManualCutter { get; }

        public string StatusLogicId { get; }

        public DummyResult(string address, bool manualCutter = false, string statusLogicId = null)
        {
            Address = address;
            ManualCutter = manualCutter;
            StatusLogicId = statusLogicId;
        }
    }
}
