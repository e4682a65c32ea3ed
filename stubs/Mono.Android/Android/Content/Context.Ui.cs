// Stands in for the app-facing members of Android.Content.Context of Mono.Android: resources, package, content, activities, permissions.
using Android.Content.PM;
using Android.Content.Res;
using AndroidHost.Ui;

namespace Android.Content
{
    public partial class Context
    {
        private Android.Views.LayoutInflater inflater;

        public virtual Resources Resources => Resources.Shared;

        public virtual string PackageName => AppPackage.PackageName;

        public virtual PackageManager PackageManager => PackageManager.Shared;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual ContentResolver ContentResolver => ContentResolver.Shared;

        /// <summary>
        /// The inflater of this context (LayoutInflater.From gives it).
        /// </summary>
        internal Android.Views.LayoutInflater Inflater => inflater ??= new Android.Views.LayoutInflater(this);

        /// <summary>
        /// Outside an activity Android wants FLAG_ACTIVITY_NEW_TASK to start one.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            if ((intent.Flags & ActivityFlags.NewTask) == 0)
            {
                throw new Android.Util.AndroidRuntimeException(
                    "Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag. Is this really what you want?");
            }
            ActivityManager.StartActivity(this, intent, -1);
        }

        public virtual Permission CheckSelfPermission(string permission)
        {
            return ActivityManager.IsGranted(permission) ? Permission.Granted : Permission.Denied;
        }

        public virtual void RegisterComponentCallbacks(IComponentCallbacks callback)
        {
            ActivityManager.AddComponentCallbacks(callback);
        }
    }

    public partial interface IComponentCallbacks
    {
    }

    public partial interface IComponentCallbacks2 : IComponentCallbacks
    {
        void OnTrimMemory(TrimMemory level);
    }

    /// <summary>
    /// Android defines further trim levels; this stub has only UiHidden, with Android's value of
    /// 20.
    /// </summary>
    public enum TrimMemory
    {
        UiHidden = 20
    }
}
