namespace Valrenia.POVX.Discovery
{
    /// <summary>
    /// Marker for anything a discovery method or step produces.
    /// </summary>
    public interface IDiscoveryResult
    {
    }
}
