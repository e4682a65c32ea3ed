using System;

namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// Editor for POV 2 settings; changes stay local until ApplyChanges and are dropped by
    /// ResetChanges.
    /// </summary>
    public interface IPov2ConfigEditor
    {
        /// <summary>
        /// Gets the power off time.
        /// </summary>
        IConfigurableValue<int, MinMaxIntRestriction> PowerOffTime { get; }

        /// <summary>
        /// Gets the feed length.
        /// </summary>
        IConfigurableValue<int, MinMaxIntRestriction> FeedLength { get; }

        /// <summary>
        /// Gets the language.
        /// </summary>
        IConfigurableValue<string, IOptionsRestriction<string>> Language { get; }

        /// <summary>
        /// Triggered when a the configuration instance changes.
        /// </summary>
        event EventHandler ConfigChanged;

        /// <summary>
        /// True if there are changes about the current configuration.
        /// </summary>
        bool HasChanges { get; }

        /// <summary>
        /// Applies the changes may applied to the configuration instance.
        /// </summary>
        void ApplyChanges();

        /// <summary>
        /// Reset the changes.
        /// </summary>
        void ResetChanges();
    }
}
