// Stands in for MvvmCross.Binding.Bindings.Target.Construction.MvxCustomBindingFactory<T> (and RegisterCustomBindingFactory) of MvvmCross: a named custom target binding.
using System;
using System.Collections.Generic;

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        private readonly string _targetName;
        private readonly Func<TTarget, IMvxTargetBinding> _targetBindingCreator;

        public MvxCustomBindingFactory(string targetName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
        {
            _targetName = targetName;
            _targetBindingCreator = targetBindingCreator;
        }

        public IEnumerable<MvxTypeAndNamePair> SupportedTypes => new[] { new MvxTypeAndNamePair(typeof(TTarget), _targetName) };

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            // A target of another type or a different name gives null silently here; MvvmCross's
            // class reports a wrong target type in its log.
            return target is TTarget typedTarget && targetName == _targetName ? _targetBindingCreator(typedTarget) : null;
        }
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TTarget>(this IMvxTargetBindingFactoryRegistry registry, string customName,
            Func<TTarget, IMvxTargetBinding> creator) where TTarget : class
        {
            registry.RegisterFactory(new MvxCustomBindingFactory<TTarget>(customName, creator));
        }
    }
}
