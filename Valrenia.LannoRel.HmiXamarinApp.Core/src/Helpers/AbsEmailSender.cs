namespace Valrenia.LannoRel.HmiXamarinApp.Core.Helpers
{
    /// <summary>
    /// Sends an exported file of the app's personal folder by e-mail.
    /// </summary>
    public abstract class AbsEmailSender
    {
        public abstract void SendByEmail(string fileName, string wishListName);
    }
}
