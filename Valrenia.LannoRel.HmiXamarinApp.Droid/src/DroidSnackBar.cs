/*
 * Shows short messages on the current top activity: as a Snackbar in the view with id
 * coordinatorLayout1 when the activity has one, otherwise as a Toast. The work is posted to the UI
 * thread. One Snackbar is kept, and a message that arrives while it is still shown is dropped, not
 * queued.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.Snackbar;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
    public class DroidSnackBar: ISnackBarService
    {
        private Snackbar snackbar;
        IMvxAndroidCurrentTopActivity currentTopActivity;
        /// <summary>
        /// Resolves the top-activity tracker from the MvvmCross IoC container on first use and
        /// caches it; the activity itself is read fresh on every access.
        /// </summary>
        Activity TopActivity
        {
            get
            {
                if (currentTopActivity == null)
                {
                    currentTopActivity =
                    Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
                }

                return currentTopActivity.Activity;
            }
        }

        public void Show(string text)
        {
            ShowSnackbar(text);
        }

        public void Show(string text, Action action, string actionName)
        {
            ShowSnackbar(text, action, actionName);
        }

        private void ShowSnackbar(string text, Action action = null, string actionName = null)
        {
            // Nothing is shown if there is no top activity. TopActivity is read again inside the
            // callback, so it may be a different activity from the one that posted the work.
            TopActivity?.RunOnUiThread(() =>
            {

                CoordinatorLayout coordinatorLayout = TopActivity.FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayout1);
                if (coordinatorLayout != null){
                    if (snackbar == null || !snackbar.IsShown)
                    {
                        
                        snackbar = Snackbar.Make(coordinatorLayout, text, BaseTransientBottomBar.LengthLong);
                        var textView = snackbar.View.FindViewById<TextView>(Resource.Id.snackbar_text);
                        if (textView != null)
                        {
                            textView.SetMaxLines(5);
                        }

                        // The explicit 3000 ms duration replaces the LengthLong passed to Make.
                        snackbar.SetDuration(3000);

                        if (action != null)
                        {
                            // The action button is added only when an action is given, with
                            // actionName as its label.
                            snackbar.SetAction(actionName, (view) =>
                            {
                                action?.Invoke();
                            });
                        }

                        snackbar.Show();
                    }
                    return;
                }
                Toast.MakeText(TopActivity, text, ToastLength.Short).Show();
            });
        }
    }
}
