using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Hands project files to the system's share sheet.
    /// </summary>
    public interface IShareProjectsService
    {
        Task ShareRequestAsync(ShareMultipleFilesRequest request);
    }
}
