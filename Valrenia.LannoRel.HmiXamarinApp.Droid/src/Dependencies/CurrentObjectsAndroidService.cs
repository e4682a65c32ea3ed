/*
 * Exposes the top MvvmCross activity, its view model and, when the activity implements
 * IJSBridgeView, the activity as a web view. It also lets callers wait briefly for a view of a
 * given view model type to close.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Contracts;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies
{
    public class CurrentObjectsAndroidService : ICurrentObjectsService
    {
        /// <summary>
        /// Reading this requires the top activity to be an MvxActivity; otherwise the cast yields
        /// null and the property access throws.
        /// </summary>
        public object CurrentViewModel => (CurrentView as MvxActivity).ViewModel;
        public object CurrentView => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity as MvxActivity;
        public Task<IJSBridgeView> CurrentWebView => Task.FromResult(CurrentView as IJSBridgeView);
        
        public Task WaitOneViewClose<T>() where T : MvxViewModel
        {
            return Task.Run(async () =>
            {
                // Polls every 100 ms while the top view model still has type T and gives up after
                // 21 checks, about 2.1 seconds. This version runs on the thread pool, while the
                // Type overload below runs on the main thread.
                for (int i = 0; CurrentViewModel.GetType() == typeof(T) && i <= 20; i++)
                {
                    await Task.Delay(100);
                }
            });
        }

        public Task WaitOneViewClose(Type t)
        {
            return MainThread.InvokeOnMainThreadAsync(async () =>
            {
                int i = 0;
                while (CurrentViewModel?.GetType() == t && i <= 20)
                {
                    await Task.Delay(100);
                    i++;
                }
            });
        }
    }
}
