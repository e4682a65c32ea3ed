using MvvmCross.Plugin.Messenger;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Messenger
{
    /// <summary>
    /// The app's data has been installed anew; the page HtmlFile is to be (re)loaded.
    /// </summary>
    public class UpdateDefaultDataMessage : MvxMessage
    {
        public UpdateDefaultDataMessage(object sender, string htmlFile) : base(sender)
        {
            HtmlFile = htmlFile;
        }

        public string HtmlFile { get; }
    }
}
