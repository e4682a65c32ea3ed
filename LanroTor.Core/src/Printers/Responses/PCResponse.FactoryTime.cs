/*
 * Combines Year, Month and Day, in that order, into the factory time.
 */
namespace LanroTor.Core.Printers.Responses
{
    public partial class PCResponse
    {
        public string GetFactoryTime()
        {
            return Year + Month + Day;
        }
    }
}
