/*
 * Material and print states, from normal material through faults such as an open cabin or a
 * scissors error to cancellation and validation errors, each described by its member name.
 */
using System.ComponentModel;

namespace LanroTor.Core.Printers.Responses
{
    public enum MaterialStatusEnum
    {
        [Description(nameof(NormalMaterial))]
        NormalMaterial,

        [Description(nameof(InvalidMaterial))]
        InvalidMaterial,

        [Description(nameof(NoMaterial))]
        NoMaterial,

        [Description(nameof(ScissorsError))]
        ScissorsError,

        [Description(nameof(CabinOpen))]
        CabinOpen,

        [Description(nameof(CancelPrint))]
        CancelPrint,

        [Description(nameof(ValidationError))]
        ValidationError
    }
}
