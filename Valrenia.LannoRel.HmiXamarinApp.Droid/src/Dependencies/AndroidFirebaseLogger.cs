/*
 * Provides a persistent installation id and event tracking for the core logging service. The id is
 * stored in Xamarin.Essentials Preferences, and events are sent to App Center.
 */
using System;
using Android.Content;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.POVX.Logs;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies
{
    public class AndroidFirebaseLogger : IFirebaseLogger
    {
        private const string GUID_KEY = "app_guid";
        public string ApplicationInstalationId()
        {
            string guid;
            // The first call stores a new GUID; later calls return the same stored value across
            // launches.
            if (!Preferences.ContainsKey(GUID_KEY))
            {
                Guid uid = Guid.NewGuid();
                Preferences.Set(GUID_KEY, uid.ToString());
            }
            guid = Preferences.Get(GUID_KEY, string.Empty);
            
            return guid;
        }

        public void TrackEvent(String message)
        {
            PLog.V(message);

            Analytics.TrackEvent("TrackEvent",new Dictionary<string, string>() { { 
                "TrackEvent", message } });

            // Each event is also reported as a handled error, wrapped in a Java Throwable that
            // carries the message.
            Crashes.TrackError(new Java.Lang.Throwable(message), new Dictionary<string, string>() { {
                "TrackEvent" ,message } });
        }
    }
}
