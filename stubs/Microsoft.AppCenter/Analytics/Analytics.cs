// Stands in for Microsoft.AppCenter.Analytics.Analytics: events recorded locally once the service is started.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        /// <summary>
        /// Ignored until AppCenter.Start names this service, as the service drops events then.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Analytics)))
            {
                AppCenter.Record("Event", name, properties);
            }
        }
    }
}
