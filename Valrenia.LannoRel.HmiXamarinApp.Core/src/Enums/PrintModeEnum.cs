namespace Valrenia.LannoRel.HmiXamarinApp.Core.Enums
{
    /// <summary>
    /// How the copies of a POVX print are laid out.
    /// </summary>
    public enum PrintModeEnum
    {
        ZxP,
        AddedRepeat,
        SpreadRepeat,
    }
}
