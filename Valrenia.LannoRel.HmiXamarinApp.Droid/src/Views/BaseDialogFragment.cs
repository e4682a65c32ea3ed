/*
 * Base for the app's dialog fragments: the instance is retained across configuration changes, and
 * once the view exists its dialog ignores taps outside it.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Controls;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    public class BaseDialogFragment<T> : MvxDialogFragment<T> where T : class, IMvxViewModel
    {
        protected ProgressIndicator ProgressIndicator { get; set; }

        protected BaseDialogFragment() : base()
        {
            RetainInstance = true;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Only touches outside are blocked; whether back dismisses the dialog still follows
            // the fragment's Cancelable setting.
            Dialog.SetCanceledOnTouchOutside(false);
        }
    }
}
