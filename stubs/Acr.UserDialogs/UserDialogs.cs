// Stands in for Acr.UserDialogs (Android): UserDialogs.Init with the activity that hosts the dialogs, and Instance showing them.
using System;
using Android.App;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        private static IUserDialogs instance;

        /// <summary>
        /// The dialogs go to whatever activity the function gives at the moment one is shown.
        /// </summary>
        public static void Init(Func<Activity> topActivityFactory)
        {
            instance = new UserDialogsImpl(topActivityFactory);
        }

        public static IUserDialogs Instance =>
            instance ?? throw new InvalidOperationException("UserDialogs.Init(() => activity) has not been called.");
    }
}
