// Stands in for Acr.UserDialogs' Android implementation: an AlertDialog on the activity the app's function gives.
using System;
using Android.App;

namespace Acr.UserDialogs
{
    internal sealed class UserDialogsImpl : IUserDialogs
    {
        private readonly Func<Activity> topActivityFactory;

        public UserDialogsImpl(Func<Activity> topActivityFactory)
        {
            this.topActivityFactory = topActivityFactory;
        }

        /// <summary>
        /// Asks for the activity now; the dialog is built and shown on its UI thread.
        /// </summary>
        public void Alert(string message)
        {
            var activity = topActivityFactory?.Invoke()
                ?? throw new InvalidOperationException("UserDialogs has no activity to show the alert on.");
            activity.RunOnUiThread(() =>
            {
                new AlertDialog.Builder(activity)
                    .SetMessage(message)
                    .SetPositiveButton("OK", (sender, e) => { })
                    .Show();
            });
        }
    }
}
