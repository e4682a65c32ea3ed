namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// Manipulates vlaues in the currently modified config state.
    /// </summary>
    public interface IConfigurationEditor
    {
        /// <summary>
        /// Sets a value in the current modified configuration.
        /// </summary>
        /// <typeparam name="TV">The value type.</typeparam>
        /// <typeparam name="TR">The restriction type.</typeparam>
        /// <param name="value">The configurable value.</param>
        /// <param name="newValue">The new value.</param>
        /// <returns>The editor, for calling successively calling <see cref="SetValue{TV, TR}"/>.</returns>
        IConfigurationEditor SetValue<TV, TR>(IConfigurableValue<TV, TR> value, TV newValue)
            where TR : IConfigRestriction<TV>;

        /// <summary>
        /// Applies the changed values to the configuration.
        /// </summary>
        void Apply();
    }
}
