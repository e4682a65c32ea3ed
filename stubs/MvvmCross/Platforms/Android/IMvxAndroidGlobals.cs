// Stands in for MvvmCross.Platforms.Android.IMvxAndroidGlobals of MvvmCross: the application's context for the framework.
using Android.Content;

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// The Android setup is one (the app registers it); the presenter starts activities from its
    /// ApplicationContext when no activity is on top.
    /// </summary>
    public interface IMvxAndroidGlobals
    {
        Context ApplicationContext { get; }
    }
}
