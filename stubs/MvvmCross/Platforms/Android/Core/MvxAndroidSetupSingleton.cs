// Stands in for MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton of MvvmCross: runs the app's setup once per process.
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using MvvmCross.Exceptions;

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>
    /// The setup type is the one the splash screen names (MvxSplashScreenActivity&lt;TSetup, ..&gt;);
    /// when another activity is created first, it is the concrete MvxAndroidSetup of the loaded
    /// assemblies (the one named "Setup" if there are several).
    /// </summary>
    public class MvxAndroidSetupSingleton
    {
        private static readonly object Gate = new object();
        private static MvxAndroidSetupSingleton _instance;
        private static Type _setupType;

        private readonly Context _applicationContext;
        private MvxAndroidSetup _setup;
        private bool _initialized;
        private bool _initializing;

        private MvxAndroidSetupSingleton(Context applicationContext)
        {
            _applicationContext = applicationContext;
        }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (Gate)
            {
                return _instance ??= new MvxAndroidSetupSingleton(applicationContext);
            }
        }

        /// <summary>
        /// Creates the setup and runs its Initialize the first time; later calls, and calls made
        /// while the setup runs (from code it calls), return at once. A setup that throws is tried
        /// again by the next call.
        /// </summary>
        public virtual void EnsureInitialized()
        {
            lock (Gate)
            {
                if (_initialized || _initializing)
                {
                    return;
                }

                _initializing = true;
                try
                {
                    _setup ??= CreateSetup();
                    _setup.PlatformInitialize(_applicationContext);
                    _setup.Initialize();
                    _initialized = true;
                }
                finally
                {
                    _initializing = false;
                }
            }
        }

        internal static void RegisterSetupType(Type setupType)
        {
            lock (Gate)
            {
                _setupType = setupType;
            }
        }

        private static MvxAndroidSetup CreateSetup()
        {
            var setupType = _setupType ?? FindSetupType();
            return (MvxAndroidSetup)Activator.CreateInstance(setupType, nonPublic: true);
        }

        private static Type FindSetupType()
        {
            var candidates = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(LoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
                    && typeof(MvxAndroidSetup).IsAssignableFrom(t)
                    && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                .ToList();
            return candidates.Count == 1
                ? candidates[0]
                : candidates.FirstOrDefault(t => t.Name == "Setup")
                    ?? throw new MvxException(candidates.Count == 0
                        ? "No MvxAndroidSetup subclass found; start with the splash screen or add a Setup class"
                        : "Several MvxAndroidSetup subclasses found: " + string.Join(", ", candidates.Select(t => t.FullName)));
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
