namespace Valrenia.POVX.Printers
{
    /// <summary>
    /// Changes are staged here and sent only when Apply is called.
    /// </summary>
    public interface IConfigEditor
    {
        void SetBool(string name, bool value);

        void SetNumber(string name, decimal value);

        void SetString(string name, string value);

        /// <summary>
        /// <para>Reset all values to defaults known to printer.</para>
        /// <para>The method is equivalent to calling Remove for all properties previously defined by config editor.</para>
        /// </summary>
        void ResetToDefaults();

        /// <summary>
        /// <para>Apply all edited values reporting back changes to printer.</para>
        /// <para>This method may return before printer reports all changes.
        /// You may listen to corresponding notifications, if necessary.</para>
        /// </summary>
        void Apply();
    }
}
