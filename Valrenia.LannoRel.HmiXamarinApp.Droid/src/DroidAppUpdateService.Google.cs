/*
 * Asks Google Play for the app's update info and compares the store's version code with the
 * installed one. Initialize creates the update manager and registers one listener for both the
 * success and the completion of the update-info query. The returned task finishes when the
 * listener first reports, passing either the store info or null. After that, GetAvailableVersion
 * and AvailableNewAppVersion read the stored info, which counts as version 0 while it is null.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Com.Google.Android.Play.Core.Appupdate;
using Com.Google.Android.Play.Core.Install.Model;
using Com.Google.Android.Play.Core.Tasks;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
    public class DroidAppUpdateService : AppUpdateServiceAbstract
    {
        private IAppUpdateManager _appUpdateManager;
        private OnCompleteListener _onCompleteListener;

        /// <summary>
        /// A new source is created on each Initialize, and TrySetResult ignores any call after the
        /// first.
        /// </summary>
        private TaskCompletionSource<int> taskCompletionSource;

        /// <summary>
        /// Stays null if the query fails, so the store version code reads as 0.
        /// </summary>
        private volatile AppUpdateInfo _storeAppVersionInfo;

        public override System.Threading.Tasks.Task Initialize()
        {
            taskCompletionSource = new TaskCompletionSource<int>();
            _onCompleteListener = new OnCompleteListener(this);
            
            _appUpdateManager = AppUpdateManagerFactory.Create(Application.Context);
            var appUpdateInfoTask = _appUpdateManager.AppUpdateInfo;
            appUpdateInfoTask.AddOnSuccessListener(_onCompleteListener);
            appUpdateInfoTask.AddOnCompleteListener(_onCompleteListener);


            return taskCompletionSource.Task;
        }

        public override string GetAvailableVersion()
        {
            return GetStoreAppVersionCode().ToString();
        }

        protected override string GetCurrentVersion()
        {
            return GetCurrentAppVersionCode().ToString();
        }

        /// <summary>
        /// Offline this is false, and with no store info the store code is 0, so it is false for
        /// any positive installed code.
        /// </summary>
        public override bool AvailableNewAppVersion =>
            ConnectivityHelper.Current.IsConnected && GetStoreAppVersionCode() > GetCurrentAppVersionCode();


        private int GetCurrentAppVersionCode()
        {
            var context = Application.Context;
            PackageInfo packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);

            // From API 28 the full code is the 64-bit LongVersionCode, and the cast keeps only its
            // low 32 bits.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                return (int)packageInfo.LongVersionCode;
            }

            return packageInfo.VersionCode;
        }

        private int GetStoreAppVersionCode()
        {
            return _storeAppVersionInfo?.AvailableVersionCode() ?? 0;
        }

        public void CompleteTaskExecuted(AppUpdateInfo info)
        {
            _storeAppVersionInfo = info;
            taskCompletionSource.TrySetResult(0);
        }

        class OnCompleteListener : Java.Lang.Object, IOnCompleteListener, IOnSuccessListener
        {
            public DroidAppUpdateService AppUpdateService { get; }

            /// <summary>
            /// A successful query triggers both OnSuccess and OnComplete, so this flag lets only
            /// the first callback reach the service.
            /// </summary>
            private bool isHandledCalback;

            public OnCompleteListener(DroidAppUpdateService droidAppUpdateService)
            {            
                AppUpdateService = droidAppUpdateService;
            }

            public void OnComplete(global::Com.Google.Android.Play.Core.Tasks.Task p0)
            {
                // A failed query is logged and still completes Initialize with null info, so
                // callers awaiting it are released.
                if(!p0.IsSuccessful)
                    Log.Error("AppUpdateService", p0.Exception.Message);

                OnHandledCallback(null);
            }


            public void OnSuccess(Java.Lang.Object p0)
            {
                if (p0 is AppUpdateInfo info)
                {
                    OnHandledCallback(info);
                }
            }

            void OnHandledCallback(AppUpdateInfo info)
            {
                if (!isHandledCalback)
                {
                    AppUpdateService.CompleteTaskExecuted(info);
                    isHandledCalback = true;
                }                    
            }
        }
    }
}
