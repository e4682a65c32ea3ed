using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// Config API to get/set POV 2 printers configuration.
    /// </summary>
    public interface IPov2AsyncConfigApi
    {
        /// <summary>
        /// Get the serial number of the POV 2 printer.
        /// </summary>
        /// <returns>Serial Number.</returns>
        Task<string> GetSerialNumberAsync();

        /// <summary>
        /// Get the Auto Power Off time from the POV 2 printer.
        /// </summary>
        /// <returns>Auto power off time.</returns>
        Task<int> GetAutoPowerOffTimeAsync();

        /// <summary>
        /// Get the FeedFixedPaper length from the POV 2 printer.
        /// </summary>
        /// <returns>FeedFixedPaper length.</returns>
        Task<int> GetFixedFeedPaperLengthAsync();

        /// <summary>
        /// Get the sensor calibration data from the POV 2 printer.
        /// </summary>
        /// <returns>Sensor calibration data.</returns>
        Task<int> GetSensorCalibrationValueAsync();

        /// <summary>
        /// Get the language configuration from the POV 2 printer.
        /// </summary>
        /// <returns>Language configuration.</returns>
        Task<LanguageEnum> GetLanguageAsync();

        /// <summary>
        /// Set the Auto Power Off time to the POV 2 printer.
        /// </summary>
        /// <param name="time">Time to be set.</param>
        /// <returns>True - If set successfully, Otherwise False.</returns>
        Task<bool> SetAutoPowerOffTimeAsync(int time);

        /// <summary>
        /// Set the FeedFixedPaper length to the POV 2 printer.
        /// </summary>
        /// <param name="length">Length to be set.</param>
        /// <returns>True - If set successfully, Otherwise False.</returns>
        Task<bool> SetFeedFixedPaperLengthAsync(int length);

        /// <summary>
        /// Set the language configuration to the POV 2 printer.
        /// </summary>
        /// <param name="languageEnum">Language configuration to be set.</param>
        /// <returns>True - If set successfully, Otherwise False.</returns>
        Task<bool> SetLanguageAsync(LanguageEnum languageEnum);

        /// <summary>
        /// Set the sensor calibration data to the POV 2 printer.
        /// </summary>
        /// <param name="calibrationValue">Calibration data to be set.</param>
        /// <returns>True - If set successfully, Otherwise False.</returns>
        Task<bool> SetSensorCalibrationValueAsync(int calibrationValue);
    }
}
