/*
 * Base for status items; StatusValid marks whether decoding had enough bytes.
 */
namespace LanroTor.Core.Printers.BleAd.model
{
    public class AbstractItemStatus
    {
        public bool StatusValid { get; set; }
    }
}
