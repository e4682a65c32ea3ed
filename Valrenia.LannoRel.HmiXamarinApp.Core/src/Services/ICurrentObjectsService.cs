using System;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Contracts;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// The screen currently on top and its view model.
    /// </summary>
    public interface ICurrentObjectsService
    {
        object CurrentView { get; }

        object CurrentViewModel { get; }

        /// <summary>
        /// The current screen when it shows a web page; null otherwise.
        /// </summary>
        Task<IJSBridgeView> CurrentWebView { get; }

        /// <summary>
        /// Waits a short while for a screen of the given view model to close.
        /// </summary>
        Task WaitOneViewClose<T>() where T : MvxViewModel;

        Task WaitOneViewClose(Type viewModelType);
    }
}
