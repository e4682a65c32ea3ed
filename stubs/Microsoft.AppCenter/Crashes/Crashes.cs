// Stands in for Microsoft.AppCenter.Crashes.Crashes: handled errors recorded locally once the service is started.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>
        /// Records the error's type and message; ignored until AppCenter.Start names this service.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Crashes)))
            {
                AppCenter.Record("Error", exception?.GetType().FullName + ": " + exception?.Message, properties);
            }
        }
    }
}
