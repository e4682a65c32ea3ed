// Stands in for Acr.UserDialogs.IUserDialogs: the dialogs the app shows through UserDialogs.Instance.
namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        /// <summary>
        /// Shows the message with an OK button that closes it.
        /// </summary>
        void Alert(string message);
    }
}
