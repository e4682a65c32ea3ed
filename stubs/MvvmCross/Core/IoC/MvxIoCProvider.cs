// Stands in for MvvmCross.IoC.MvxIoCProvider of MvvmCross: a container with constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Exceptions;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Keeps one resolver function per registered type in a dictionary guarded by a lock. Resolve
    /// looks the function up under the lock and runs it outside the lock, so a resolver can resolve
    /// its own dependencies. Registrations that construct a type go through IoCConstruct, which
    /// picks the public constructor with the most parameters that all resolve or have defaults, and
    /// tracks the types being built on each thread so that a cycle throws. Lazy registrations run
    /// their constructor under a lock of their own and keep the first non-null result.
    /// </summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        [ThreadStatic]
        private static HashSet<Type> _underConstruction;

        private readonly object _gate = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        /// <summary>
        /// The container resolves itself as IMvxIoCProvider.
        /// </summary>
        public MvxIoCProvider()
        {
            RegisterSingleton<IMvxIoCProvider>(this);
        }

        public bool CanResolve<T>() where T : class
        {
            return CanResolve(typeof(T));
        }

        public bool CanResolve(Type type)
        {
            lock (_gate)
            {
                return _resolvers.ContainsKey(type);
            }
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            if (!TryResolve(type, out var resolved))
            {
                throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}: it is not registered");
            }

            return resolved;
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var value);
            resolved = (T)value;
            return found;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_gate)
            {
                _resolvers.TryGetValue(type, out resolver);
            }

            // The resolver runs outside the lock, so it may resolve its own dependencies.
            resolved = resolver?.Invoke();
            return resolver != null;
        }

        public T IoCConstruct<T>() where T : class
        {
            return (T)IoCConstruct(typeof(T));
        }

        /// <summary>
        /// Takes the public constructor with the most parameters that can all be resolved (or have
        /// a default value). A type that needs itself while being constructed is an error.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var underConstruction = _underConstruction ??= new HashSet<Type>();
            if (!underConstruction.Add(type))
            {
                throw new MvxIoCResolveException($"Circular dependency while constructing {type.FullName}");
            }

            try
            {
                var constructor = type.GetConstructors()
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.HasDefaultValue));
                if (constructor == null)
                {
                    throw new MvxIoCResolveException(
                        $"Failed to construct {type.FullName}: no public constructor has parameters that all resolve");
                }

                var arguments = constructor.GetParameters()
                    .Select(p => TryResolve(p.ParameterType, out var value) ? value : p.DefaultValue)
                    .ToArray();
                return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            finally
            {
                underConstruction.Remove(type);
            }
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));
        }

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Register(typeof(TInterface), constructor);
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            Register(typeof(TInterface), () => theObject);
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            RegisterLazy(typeof(TInterface), theConstructor);
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            RegisterLazy(typeof(TInterface), () => IoCConstruct(typeof(TType)));
        }

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            RegisterLazy(typeof(TInterface), constructor);
        }

        /// <summary>
        /// A later registration for the same type replaces the earlier one.
        /// </summary>
        private void Register(Type type, Func<object> resolver)
        {
            lock (_gate)
            {
                _resolvers[type] = resolver;
            }
        }

        /// <summary>
        /// The instance is made once; a failed construction is tried again on the next resolve.
        /// </summary>
        private void RegisterLazy(Type type, Func<object> construct)
        {
            var gate = new object();
            object instance = null;
            Register(type, () =>
            {
                lock (gate)
                {
                    return instance ??= construct();
                }
            });
        }
    }

    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string message) : base(message)
        {
        }
    }
}
