namespace Valrenia.LannoRel.HmiXamarinApp.Core.Enums
{
    /// <summary>
    /// Icon of an alert step of the printer firmware update.
    /// </summary>
    public enum AlertViewIcon
    {
        WARNING,
        ERROR,
        CORRECT,
    }
}
