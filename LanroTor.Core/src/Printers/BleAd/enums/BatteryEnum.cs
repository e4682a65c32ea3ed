/*
 * Battery kinds, each with a Description equal to its own member name.
 */
using System.ComponentModel;

namespace LanroTor.Core.Printers.BleAd.enums
{
    enum BatteryEnum
    {
        [Description(nameof(DryBattery))]
        DryBattery,

        [Description(nameof(LiBattery))]
        LiBattery,

        [Description(nameof(NoBattery))]
        NoBattery,
    }
}
