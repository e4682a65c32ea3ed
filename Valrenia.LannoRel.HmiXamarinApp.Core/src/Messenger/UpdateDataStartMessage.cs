using MvvmCross.Plugin.Messenger;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Messenger
{
    /// <summary>
    /// The user has accepted a data update; the synchronisation is to start.
    /// </summary>
    public class UpdateDataStartMessage : MvxMessage
    {
        public UpdateDataStartMessage(object sender) : base(sender)
        {
        }
    }
}
