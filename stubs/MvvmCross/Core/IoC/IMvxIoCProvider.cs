// Stands in for MvvmCross.IoC.IMvxIoCProvider of MvvmCross: registration and resolution of services.
using System;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;

        T Resolve<T>() where T : class;

        bool TryResolve<T>(out T resolved) where T : class;

        /// <summary>Makes a new instance through the public constructor whose parameters all resolve.</summary>
        T IoCConstruct<T>() where T : class;

        object IoCConstruct(Type type);

        /// <summary>Each resolve constructs a new TTo.</summary>
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;

        /// <summary>Each resolve calls the constructor function.</summary>
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;

        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;

        /// <summary>The function runs on the first resolve; its result is kept.</summary>
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;

        /// <summary>TType is constructed on the first resolve; the instance is kept.</summary>
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;

        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;
    }
}
