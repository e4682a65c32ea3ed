// Stands in for MvvmCross.Binding.Binders (IMvxBindingNameLookup, IMvxBindingNameRegistry and their registry) of MvvmCross: the target name used when a binding names none.
using System;
using System.Collections.Generic;

namespace MvvmCross.Binding.Binders
{
    public interface IMvxBindingNameLookup
    {
        /// <summary>The default target name for the type or its nearest registered base type, or null.</summary>
        string DefaultFor(Type type);
    }

    public interface IMvxBindingNameRegistry
    {
        void AddOrOverwrite(Type type, string name);
    }

    public class MvxBindingNameRegistry : IMvxBindingNameLookup, IMvxBindingNameRegistry
    {
        private readonly Dictionary<Type, string> _names = new Dictionary<Type, string>();

        public void AddOrOverwrite(Type type, string name)
        {
            lock (_names)
            {
                _names[type] = name;
            }
        }

        public string DefaultFor(Type type)
        {
            lock (_names)
            {
                for (var current = type; current != null; current = current.BaseType)
                {
                    if (_names.TryGetValue(current, out var name))
                    {
                        return name;
                    }
                }
            }

            return null;
        }
    }

    public static class MvxBindingNameRegistryExtensions
    {
        public static void AddOrOverwrite<T>(this IMvxBindingNameRegistry registry, string name)
        {
            registry.AddOrOverwrite(typeof(T), name);
        }
    }
}
