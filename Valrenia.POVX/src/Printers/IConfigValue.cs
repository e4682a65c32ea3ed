using System.Collections.Generic;

namespace Valrenia.POVX.Printers
{
    /// <para>Generic interface to access a configuration value. Use named properties
    /// like "prop1/prop2" to access sub-properties.</para>
    public interface IConfigValue
    {
        /// <returns>the last update time for this configuration value</returns>
        long LastUpdateTime { get; }

        /// <returns>this configuration value as a JSON document</returns>
        string AsJson();


        /// <para>Checks if a sub-property is defined. For instance, a call to HasProperty("foo")
        /// returns true, if AsJson() represents an object which contains a property foo.</para>
        bool HasProperty(string name);

        /// <para>Checks if a sub-property is null.</para>
        bool IsPropertyNull(string name);


        /// <para>Get a boolean property.</para>
        /// <returns>the property value or the default value if there is no property
        /// with such name or it is null.</returns>
        bool? GetBoolProperty(string name, bool? defaultValue = default(bool?));

        /// <para>Get a number property.</para>
        /// <returns>the property value or the default value if there is no property
        /// with such name or it is null.</returns>
        decimal? GetNumberProperty(string name, decimal? defaultValue = default(decimal?));

        /// <para>Get a string property.</para>
        /// <returns>the property value or the default value if there is no property
        /// with the specified name or it is null.</returns>
        string GetStringProperty(string name, string defaultValue = default(string));

        /// <para>Get a string list property.</para>
        /// <returns>the proprty value or the default value if there is no property
        /// with such name or it is null.</returns>
        IReadOnlyList<string> GetStringListProperty(string name, IReadOnlyList<string> defaultValue = default(IReadOnlyList<string>));

        /// <para>Get a numbers list property.</para>
        /// <returns>the property value or the default value if there is no property
        /// with such name or it is null.</returns>
        IReadOnlyList<decimal?> GetNumbersListProperty(string name, IReadOnlyList<decimal?> defaultValue = default(IReadOnlyList<decimal?>));
    }
}
