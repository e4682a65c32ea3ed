namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// Common config handle interface.
    /// </summary>
    public interface IConfiguration
    {
        /// <summary>
        /// Returnts true if the configuration has a newer config to be applied.
        /// <see cref="IConfigSyncManager.RequestCurrentValues" />
        /// </summary>
        bool HasPendingValues { get; }

        /// <summary>
        /// Returns true if there are modified values in the config.
        /// </summary>
        bool HasModifiedValues { get; }

        /// <summary>
        /// Grants an edit access instance.
        /// </summary>
        /// <returns>The config editor object.</returns>
        IConfigurationEditor Edit();
    }
}
