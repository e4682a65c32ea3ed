// Stands in for MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity of MvvmCross: the activity the user sees.
using Android.App;

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// The setup registers one (InitializeAndroidCurrentTopActivity); the presenter starts activities
    /// from it and shows dialog fragments on it.
    /// </summary>
    public interface IMvxAndroidCurrentTopActivity
    {
        /// <summary>The top activity, or null when there is none.</summary>
        Activity Activity { get; }
    }
}
