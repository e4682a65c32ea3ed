using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Commands
{
    /// <summary>
    /// POV Command specification for POV 2 printers.
    /// </summary>
    public interface IPov2Commands
    {
        /// <summary>
        /// Sends POV 2 command to STM32.
        /// </summary>
        /// <param name="length">Feed Paper Length.</param>
        /// <returns>True if successful, Otherwise False.</returns>
        Task<bool> FeedPaperAsync(int length);

        /// <summary>
        /// NOTE: Not Working.
        /// Sends POV 2 command to STM32.
        /// </summary>
        /// <returns>True if successful, Otherwise False.</returns>
        Task<bool> FeedFixedPaperAsync();

        /// <summary>
        /// Sends POV 2 command to STM32.
        /// </summary>
        /// <returns>True if successful, Otherwise False.</returns>
        Task<bool> CutPaperAsync();
    }
}
