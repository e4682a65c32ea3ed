using System;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Short notices at the bottom of the current screen, optionally with one action.
    /// </summary>
    public interface ISnackBarService
    {
        void Show(string text);

        void Show(string text, Action action, string actionName);
    }
}
