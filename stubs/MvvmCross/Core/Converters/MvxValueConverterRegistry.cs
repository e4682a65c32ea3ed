// Stands in for MvvmCross.Converters (IMvxValueConverterLookup, IMvxValueConverterRegistry and their registry) of MvvmCross: value converters by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverterLookup
    {
        /// <summary>The converter registered under the name, or null.</summary>
        IMvxValueConverter Find(string converterName);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterLookup, IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public IMvxValueConverter Find(string converterName)
        {
            lock (_converters)
            {
                return _converters.TryGetValue(converterName, out var converter) ? converter : null;
            }
        }

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (_converters)
            {
                _converters[name] = converter;
            }
        }
    }

    public static class MvxValueConverterRegistryExtensions
    {
        /// <summary>
        /// Registers one instance of each public concrete IMvxValueConverter with a parameterless
        /// constructor, under its class name less a "ValueConverter" or "Converter" ending
        /// (LocalizeConverter → "Localize").
        /// </summary>
        public static void AddOrOverwriteFrom(this IMvxValueConverterRegistry registry, IEnumerable<Assembly> assemblies)
        {
            var converterTypes = assemblies.Distinct()
                .SelectMany(a => a.GetExportedTypes())
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
                    && typeof(IMvxValueConverter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in converterTypes)
            {
                registry.AddOrOverwrite(ConverterName(type.Name), (IMvxValueConverter)Activator.CreateInstance(type));
            }
        }

        private static string ConverterName(string typeName)
        {
            foreach (var ending in new[] { "ValueConverter", "Converter" })
            {
                if (typeName.Length > ending.Length && typeName.EndsWith(ending, StringComparison.Ordinal))
                {
                    return typeName[..^ending.Length];
                }
            }

            return typeName;
        }
    }
}
