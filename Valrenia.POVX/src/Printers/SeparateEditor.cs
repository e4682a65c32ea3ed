namespace Valrenia.POVX.Printers
{
    /**
     * Editor for config entries that will be set seperated of the ConfigControlFragment
     */
    public interface SeparateEditor
    {
        /// <summary>
        /// Applies the value through this separate editor, outside the usual config flow.
        /// </summary>
        void SetValue();
    }

    /// <summary>
    /// Input kinds used to choose an editor for a config entry.
    /// </summary>
    public enum ValueType
    {
        /// <summary>
        /// Plain text input.
        /// </summary>
        TEXT,
        PASSWORD,
        BOOL,
        NUMBER,
        OPTIONS,
        IP4,
        TIME_INTERVAL,
        DATE,
        TIME
    }
}
