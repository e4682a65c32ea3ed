using MvvmCross.Localization;
using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// A view model whose texts are looked up under its own type name.
    /// </summary>
    public abstract class BaseViewModel : MvxViewModel
    {
        public IMvxLanguageBinder TextSource => new MvxLanguageBinder(string.Empty, GetType().Name);
    }
}
