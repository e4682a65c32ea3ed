using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Base of the platform's share service.
    /// </summary>
    public abstract class ShareProjectsService : IShareProjectsService
    {
        public abstract Task ShareRequestAsync(ShareMultipleFilesRequest request);
    }
}
