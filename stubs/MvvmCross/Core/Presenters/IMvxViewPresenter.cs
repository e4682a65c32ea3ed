// Stands in for MvvmCross.Presenters.IMvxViewPresenter of MvvmCross: the platform's part of navigation.
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    /// <summary>
    /// Registered by the platform setup (MvxSetup.RegisterPresenter). The navigation service calls
    /// it on the main thread, with an MvxViewModelInstanceRequest carrying the loaded view model.
    /// </summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);

        Task<bool> Close(IMvxViewModel viewModel);
    }
}
