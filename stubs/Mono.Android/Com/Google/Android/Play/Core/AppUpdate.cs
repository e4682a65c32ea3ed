// Stands in for Com.Google.Android.Play.Core (Appupdate, Install.Model, Tasks) of Xamarin.Google.Android.Play.Core: the store's update info, answered from the setting PLAY_STORE_VERSION_CODE.
using System;
using System.Collections.Generic;
using AndroidHost.Ui;

namespace Com.Google.Android.Play.Core.Tasks
{
    public partial interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public partial interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    /// <summary>
    /// A result that arrives later; listeners run on the UI thread once it is there.
    /// </summary>
    public abstract partial class Task : Java.Lang.Object
    {
        public abstract bool IsComplete { get; }

        public abstract bool IsSuccessful { get; }

        public abstract Java.Lang.Exception Exception { get; }

        public abstract Task AddOnSuccessListener(IOnSuccessListener listener);

        public abstract Task AddOnCompleteListener(IOnCompleteListener listener);
    }

    internal sealed class CompletionTask : Task
    {
        private readonly object sync = new object();
        private readonly List<Action> listeners = new List<Action>();
        private bool complete;
        private Java.Lang.Object result;
        private Java.Lang.Exception exception;

        public override bool IsComplete
        {
            get
            {
                lock (sync)
                {
                    return complete;
                }
            }
        }

        public override bool IsSuccessful => IsComplete && exception == null;

        public override Java.Lang.Exception Exception => exception;

        public void SetResult(Java.Lang.Object value)
        {
            Complete(value, null);
        }

        public override Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            return Listen(() =>
            {
                if (exception == null)
                {
                    listener.OnSuccess(result);
                }
            });
        }

        public override Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            return Listen(() => listener.OnComplete(this));
        }

        private Task Listen(Action call)
        {
            lock (sync)
            {
                if (!complete)
                {
                    listeners.Add(call);
                    return this;
                }
            }
            Looper.PostToMain(call);
            return this;
        }

        private void Complete(Java.Lang.Object value, Java.Lang.Exception error)
        {
            Action[] calls;
            lock (sync)
            {
                result = value;
                exception = error;
                complete = true;
                calls = listeners.ToArray();
                listeners.Clear();
            }
            foreach (var call in calls)
            {
                Looper.PostToMain(call);
            }
        }
    }
}

namespace Com.Google.Android.Play.Core.Install.Model
{
    public static partial class UpdateAvailability
    {
        public const int UpdateNotAvailable = 1;
        public const int UpdateAvailable = 2;
    }
}

namespace Com.Google.Android.Play.Core.Appupdate
{
    public partial interface IAppUpdateManager
    {
        /// <summary>
        /// A new lookup at each call.
        /// </summary>
        Tasks.Task AppUpdateInfo { get; }
    }

    public static partial class AppUpdateManagerFactory
    {
        public static IAppUpdateManager Create(global::Android.Content.Context context)
        {
            // The context is ignored, and every manager answers from the same process setting
            // rather than from the store.
            return new StoreUpdateManager();
        }

        private sealed class StoreUpdateManager : Java.Lang.Object, IAppUpdateManager
        {
            /// <summary>
            /// The store's version code: PLAY_STORE_VERSION_CODE, else the installed one (no update).
            /// </summary>
            public Tasks.Task AppUpdateInfo
            {
                get
                {
                    var task = new Tasks.CompletionTask();
                    Looper.PostToMain(() =>
                    {
                        var setting = Environment.GetEnvironmentVariable("PLAY_STORE_VERSION_CODE");
                        var storeVersion = int.TryParse(setting, out var code) ? code : AppPackage.VersionCode;
                        task.SetResult(new AppUpdateInfo(AppPackage.PackageName, storeVersion, AppPackage.VersionCode));
                    });
                    return task;
                }
            }
        }
    }

    public partial class AppUpdateInfo : Java.Lang.Object
    {
        private readonly int availableVersionCode;

        /// <summary>
        /// The package name and installed version code are dropped, so only AvailableVersionCode
        /// can be read. The real AppUpdateInfo also offers the package name, UpdateAvailability,
        /// install status and allowed update types.
        /// </summary>
        internal AppUpdateInfo(string packageName, int availableVersionCode, int installedVersionCode)
        {
            this.availableVersionCode = availableVersionCode;
        }

        public int AvailableVersionCode()
        {
            return availableVersionCode;
        }
    }
}
