namespace Valrenia.LannoRel.HmiXamarinApp.Core.Enums
{
    /// <summary>
    /// Length of the crop marks printed between labels.
    /// </summary>
    public enum CorpmarkEnum
    {
        Short,
        Long,
    }
}
