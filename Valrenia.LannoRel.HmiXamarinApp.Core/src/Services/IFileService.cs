namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// The device's shared folders.
    /// </summary>
    public interface IFileService
    {
        string MyDocumentsDirectory { get; }

        string DownloadDirectory { get; }

        string LogDirectory { get; }
    }
}
