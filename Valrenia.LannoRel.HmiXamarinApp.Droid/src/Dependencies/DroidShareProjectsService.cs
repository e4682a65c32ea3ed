/*
 * Shares several files at once by passing the request to Xamarin.Essentials Share.RequestAsync,
 * which opens the system share sheet.
 */
using Xamarin.Essentials;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies
{
    public class DroidShareProjectsService : ShareProjectsService
    {
        public override Task ShareRequestAsync(ShareMultipleFilesRequest request)
            => Share.RequestAsync(request: request);
    }
}
