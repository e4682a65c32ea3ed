using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    public interface IPdfService
    {
        /// <summary>
        /// Opens the PDF file in the viewer that the system chooses.
        /// </summary>
        Task OpenPdfAsync(string filePath);
    }
}
