// Stands in for MvvmCross.Navigation.IMvxNavigationService of MvvmCross: navigation between view models.
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    /// <summary>
    /// Each Navigate loads the view model, has the presenter show it and completes once its
    /// Initialize has finished; the result forms complete when the view model is closed.
    /// </summary>
    public interface IMvxNavigationService
    {
        Task<bool> Navigate(MvxViewModelRequest request, IMvxBundle presentationBundle = null);

        Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null);

        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel;

        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter>;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task<bool> Close(IMvxViewModel viewModel);

        /// <summary>Hands the result to the navigator, then closes the view model.</summary>
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);
    }
}
