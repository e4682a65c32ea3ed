/*
 * Material types with Invalid fixed at 0 and the rest numbered 1 to 6 in order, each described by
 * its member name.
 */
using System.ComponentModel;

namespace LanroTor.Core.Printers.Responses
{
    public enum MaterialTypeEnum
    {
        [Description(nameof(Invalid))]
        Invalid = 0,

        [Description(nameof(Consecutive))]
        Consecutive,

        [Description(nameof(GeneralDieCutting))]
        GeneralDieCutting,

        [Description(nameof(PreCut))]
        PreCut,

        [Description(nameof(FType))]
        FType,

        [Description(nameof(Wrap))]
        Wrap,

        [Description(nameof(Diecut))]
        Diecut
    }
}
