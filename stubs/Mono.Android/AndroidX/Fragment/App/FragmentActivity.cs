// Stands in for AndroidX.Fragment.App.FragmentActivity of Xamarin.AndroidX.Fragment: an activity whose fragments follow its lifecycle.
using Android.App;

namespace AndroidX.Fragment.App
{
    public partial class FragmentActivity : Activity
    {
        private FragmentManager fragmentManager;

        public FragmentActivity()
        {
        }

        public FragmentManager SupportFragmentManager => fragmentManager ??= new FragmentManager(this);

        /// <summary>
        /// Pops the fragment back stack first; with none, the activity finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            if (fragmentManager != null && fragmentManager.PopBackStackImmediate())
            {
                return;
            }
            base.OnBackPressed();
        }

        internal override void DispatchFragmentState(LifeState state)
        {
            fragmentManager?.DispatchHostState(state);
        }
    }
}
