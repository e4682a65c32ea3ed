using System;
using System.Collections.Generic;

namespace Valrenia.POVX.Printers
{
    /// <summary>
    /// One section of the printer configuration tree; values are addressed as "submenu.field"
    /// relative to this menu.
    /// </summary>
    public interface IConfigMenu
    {
        /// <returns>the last update time of this section</returns>
        long LastUpdateTime { get; }

        /// <returns>this section as a JSON document</returns>
        string AsJson();

        /// <para>Gets all direct submenus of this menu. This method never returns null
        /// even if there are no submenus.</para>
        /// <returns>collection of submenu names</returns>
        IReadOnlyList<string> Submenus { get; }

        /// <para>Returns a specific submenu.</para>
        /// <returns>a submenu with given name or null if this menu has no submenus
        /// with this name</returns>
        IConfigMenu GetSubmenu(string name);


        /// <para>Lists all fields. A field meant to identify a configuration value specified
        /// along with a submenu so a combination submenu.field identifies a configuration
        /// value to read form this menu. This method never returns null even if there
        /// are no fields.</para>
        /// <returns>collection of configuration value names</returns>
        IReadOnlyList<string> Fields { get; }

        /// Gets metadata for the configuration value
        /// <para>configuration value name</para>
        /// <returns>an instance of ConfigFormat or null if the field does not exist</returns>
        IConfigFormat GetFieldFormat(string fieldName);

        /// Checks if a configuration value designated by a method argument is null
        /// <para>
        /// a relative name that points to a configuration value</para>
        /// <returns>true if the configuration value is null or does not exist; false otherwise</returns>
        bool IsNull(string name);

        /// <summary>
        /// Returns defaultValue when the value is missing or null, as the typed getters below do.
        /// </summary>
        T Get<T>(string name, T defaultValue = default(T));

        bool? GetBool(string name, bool? defaultValue = default(bool?));

        decimal? GetNumber(string name, decimal? defaultValue = default(decimal?));

        string GetString(string name, string defaultValue = default(string));


        /// <returns>the object that could be used to edit configuration values</returns>
        IConfigEditor Edit();

        /// Indicates if this subtree could be changed from other requests
        /// <returns>true if another request may change this subtree; false otherwise</returns>
        bool IsDynamic();

        /// Indicates if the configuration needs to be applied to ensure its consistency
        /// <returns>true if this configuration needs to be applied; false otherwise</returns>
        bool NeedsApply();

        /// Raised when this subtree is updated
        event EventHandler SectionUpdated;

        /// Raised when this subtree is removed
        event EventHandler SectionRemoved;
    }
}
