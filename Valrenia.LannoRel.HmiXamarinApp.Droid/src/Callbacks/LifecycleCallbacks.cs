/*
 * Suspends the core application service when Android reports through OnTrimMemory that the UI is
 * hidden, meaning the app has gone to the background. The other memory and configuration callbacks
 * do nothing.
 */
using System;
using Android.App;
using Android.Content;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using MvvmCross;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Callbacks
{
    public class LifecycleCallbacks : Java.Lang.Object, IComponentCallbacks2
    {
        public void OnTrimMemory(TrimMemory level)
        {
            if (level == TrimMemory.UiHidden)
            {
                if (Mvx.IoCProvider.TryResolve<IApplication>(out IApplication core))
                {
                    core.Suspend();
                }
                Console.WriteLine("Backgrounded...");
            }
        }

        public void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public void OnLowMemory()
        {
        }

    }
}
