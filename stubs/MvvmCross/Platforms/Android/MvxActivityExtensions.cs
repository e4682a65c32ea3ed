// Stands in for MvvmCross.Platforms.Android's Activity extension IsActivityDead of MvvmCross: whether an activity can still show anything.
using Android.App;

namespace MvvmCross.Platforms.Android
{
    public static class MvxActivityExtensions
    {
        /// <summary>True for no activity, or one that is finishing or destroyed.</summary>
        public static bool IsActivityDead(this Activity activity)
        {
            return activity == null || activity.IsFinishing || activity.IsDestroyed;
        }
    }
}
