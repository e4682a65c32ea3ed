namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// LocalConfig is typed as object, so callers must cast it to the concrete config type.
    /// </summary>
    public interface IPov2Configuration
    {
        /// <summary>
        /// Gives access to the local config.
        /// </summary>
        object LocalConfig { get; }

        /// <summary>
        /// Gives access to the remote config handles within the LocalConfig.
        /// </summary>
        IPov2RemoteConfig RemoteConfig { get; }
    }
}
