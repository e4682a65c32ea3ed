// Stands in for MvvmCross.Binding.Bindings.Target.Construction (IMvxTargetBindingFactory, IMvxPluginTargetBindingFactory, IMvxTargetBindingFactoryRegistry, MvxTypeAndNamePair) of MvvmCross: making target bindings by name.
using System;
using System.Collections.Generic;

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactory
    {
        /// <summary>The binding for the target's property or event of that name, or null.</summary>
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    /// <summary>
    /// A factory for some (target type, name) pairs, registered in the registry.
    /// </summary>
    public interface IMvxPluginTargetBindingFactory : IMvxTargetBindingFactory
    {
        IEnumerable<MvxTypeAndNamePair> SupportedTypes { get; }
    }

    public interface IMvxTargetBindingFactoryRegistry : IMvxTargetBindingFactory
    {
        void RegisterFactory(IMvxPluginTargetBindingFactory factory);
    }

    public class MvxTypeAndNamePair
    {
        public MvxTypeAndNamePair(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; }

        public string Name { get; }
    }
}
