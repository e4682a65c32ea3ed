/*
 * Sets up the shared access manager with the codes "D16" and "D17" for Android.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Catalog;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Services
{
    public class MatfilePlatformAccessManagerDroid : AbsMatfilePlatformAccessManager
    {
        public MatfilePlatformAccessManagerDroid() : base(new string[]{ "D16", "D17"})
        {}

    }
}
