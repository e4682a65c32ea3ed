// Stands in for Plugin.CurrentActivity.ICurrentActivity: the activity the app is showing.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        /// <summary>
        /// The activity last created, started or resumed, while it is alive; null before Init.
        /// </summary>
        Activity Activity { get; }

        /// <summary>
        /// Makes the activity current and follows the later ones through the Application's
        /// activity lifecycle callbacks.
        /// </summary>
        void Init(Activity activity, Bundle bundle);
    }
}
