// Stands in for MvvmCross.Platforms.Android.Views.MvxAndroidTask of MvvmCross: a service that starts an activity for a result and handles that result.
using System;
using Android.Content;
using MvvmCross.Exceptions;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// StartActivityForResult starts the intent from the current top activity and listens on
    /// IMvxIntentResultSource; the next result that arrives (the activities put theirs into the
    /// sink) ends the listening and goes to ProcessMvxIntentResult.
    /// </summary>
    public class MvxAndroidTask
    {
        protected void StartActivityForResult(int requestCode, Intent intent)
        {
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (activity.IsActivityDead())
            {
                throw new MvxException("No activity on top to start an activity for a result from");
            }

            var source = Mvx.IoCProvider.Resolve<IMvxIntentResultSource>();
            source.Result += OnMvxIntentResultReceived;
            activity.StartActivityForResult(intent, requestCode);
        }

        protected virtual void ProcessMvxIntentResult(MvxIntentResultEventArgs result)
        {
        }

        private void OnMvxIntentResultReceived(object sender, MvxIntentResultEventArgs e)
        {
            ((IMvxIntentResultSource)sender).Result -= OnMvxIntentResultReceived;
            ProcessMvxIntentResult(e);
        }
    }
}
