/*
 * Material colours with display names in Description attributes. Invalid is declared first, so it
 * has the value 0, and Undefined comes last.
 */
using System.ComponentModel;

namespace LanroTor.Core.Printers.Responses
{
    public enum MaterialColorEnum
    {
        [Description(nameof(Invalid))]
        Invalid,

        [Description(nameof(White))]
        White,

        [Description(nameof(Red))]
        Red,

        [Description(nameof(Blue))]
        Blue,

        [Description(nameof(Green))]
        Green,

        [Description(nameof(Yellow))]
        Yellow,

        [Description(nameof(Orange))]
        Orange,

        [Description(nameof(Black))]
        Black,

        [Description(nameof(Silvery))]
        Silvery,

        [Description(nameof(Transparent))]
        Transparent,

        [Description(nameof(Violet))]
        Violet,

        [Description(nameof(Brown))]
        Brown,

        [Description(nameof(Gold))]
        Gold,

        [Description(nameof(Pink))]
        Pink,

        /// <summary>
        /// Two-word colours get a spaced display name instead of the member name.
        /// </summary>
        [Description("Light Blue")]
        LightBlue,

        [Description("Light Green")]
        LightGreen,

        [Description(nameof(Undefined))]
        Undefined,
    }
}
