namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// The app's properties, one instance for the app's lifetime.
    /// </summary>
    public interface IAppProperties
    {
    }
}
