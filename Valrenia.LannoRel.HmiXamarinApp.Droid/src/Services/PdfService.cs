/*
 * Opens a PDF at the given path in an external app through the Xamarin.Essentials Launcher, as a
 * read-only file request.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Services
{
	public sealed class PdfService : IPdfService
	{
		public async Task OpenPdfAsync(string filePath)
		{
			var readOnlyFile = new ReadOnlyFile(filePath);
			var request = new OpenFileRequest()
			{
				File = readOnlyFile
			};

			await Launcher.OpenAsync(request);
		}
	}
}
