/*
 * Lists three printer modes: App, Boot and Invalid.
 */
namespace LanroTor.Core.Firmware
{
    public enum PrinterMode
    {
        App,
        Boot,
        Invalid,
    }
}
