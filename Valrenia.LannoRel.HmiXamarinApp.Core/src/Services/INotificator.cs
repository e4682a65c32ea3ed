using System;
using System.Collections.Generic;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Simple system alerts: a message, a question, a text prompt and a choice from a list.
    /// </summary>
    public interface INotificator
    {
        void ShowAlert(string message);

        void ShowAlert(string title, string message, string btnCancel, string btnAccept, Action cancelAction, Action acceptAction);

        void ShowAlertWithTextField(string title, string message, string btnCancel, string btnAccept, string textPlaceholder, string prefiledText = null, Action cancelAction = null, Action<string> acceptAction = null);

        void ShowAlertList(List<string> emails, string title, string btnCancel, Action<string> acceptAction);
    }
}
