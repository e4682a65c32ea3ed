// Stands in for MvvmCross.Binding.Bindings.Target.Construction.MvxTargetBindingFactoryRegistry of MvvmCross: registered target bindings first, then reflection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<(Type, string), IMvxPluginTargetBindingFactory> _factories =
            new Dictionary<(Type, string), IMvxPluginTargetBindingFactory>();

        /// <summary>A later factory for the same type and name replaces the earlier one.</summary>
        public void RegisterFactory(IMvxPluginTargetBindingFactory factory)
        {
            lock (_factories)
            {
                foreach (var pair in factory.SupportedTypes)
                {
                    _factories[(pair.Type, pair.Name)] = factory;
                }
            }
        }

        /// <summary>
        /// The factory registered for the target's own type or its nearest base type (then its
        /// interfaces); without one a writable public property of that name, else a public event
        /// of that name (run as a command). Null when there is none of these.
        /// </summary>
        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            var type = target.GetType();
            var candidates = new List<Type>();
            for (var current = type; current != null; current = current.BaseType)
            {
                candidates.Add(current);
            }

            candidates.AddRange(type.GetInterfaces());
            foreach (var candidate in candidates)
            {
                IMvxPluginTargetBindingFactory factory;
                lock (_factories)
                {
                    _factories.TryGetValue((candidate, targetName), out factory);
                }

                var binding = factory?.CreateBinding(target, targetName);
                if (binding != null)
                {
                    return binding;
                }
            }

            return CreateReflectionBinding(target, targetName);
        }

        protected virtual IMvxTargetBinding CreateReflectionBinding(object target, string targetName)
        {
            var property = MvxReflection.FindProperty(target.GetType(), targetName);
            if (property != null && property.CanWrite)
            {
                return new MvxPropertyInfoTargetBinding(target, property);
            }

            var targetEvent = MvxReflection.FindEvent(target.GetType(), targetName);
            return targetEvent == null ? null : new MvxEventNameTargetBinding(target, targetEvent);
        }
    }
}
