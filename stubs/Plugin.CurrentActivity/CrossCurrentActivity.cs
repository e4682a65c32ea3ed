// Stands in for Plugin.CurrentActivity.CrossCurrentActivity: the one ICurrentActivity of the app.
using System;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        private static readonly Lazy<ICurrentActivity> current =
            new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation());

        public static ICurrentActivity Current => current.Value;
    }
}
