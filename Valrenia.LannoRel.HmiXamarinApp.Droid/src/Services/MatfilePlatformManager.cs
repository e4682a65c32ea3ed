/*
 * Android implementation of IMatfilePlatformManager. ShouldFilerMatfile returns false on every
 * call.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Catalog;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Services
{
    public class MatfilePlatformManager : IMatfilePlatformManager
    {
        public bool ShouldFilerMatfile()
        {
            return false;
        }
    }
}
