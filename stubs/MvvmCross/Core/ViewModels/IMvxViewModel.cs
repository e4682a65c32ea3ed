// Stands in for MvvmCross.ViewModels.IMvxViewModel (and its generic forms) of MvvmCross: a view model's lifecycle.
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModel
    {
        /// <summary>
        /// Set by the view model loader to the running Initialize().
        /// </summary>
        Task InitializeTask { get; set; }

        /// <summary>
        /// Receives the request's ParameterValues when the view model is loaded.
        /// </summary>
        void Init(IMvxBundle parameters);

        void Prepare();

        Task Initialize();

        void ViewCreated();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappearing();

        void ViewDisappeared();

        /// <summary>
        /// viewFinishing is false when the view is only being recreated.
        /// </summary>
        void ViewDestroyed(bool viewFinishing = true);
    }

    public interface IMvxViewModel<in TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    /// <summary>
    /// A view model that hands a result back to whoever navigated to it. The navigation service
    /// sets CloseCompletionSource; Close(viewModel, result) completes it.
    /// </summary>
    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<in TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }
}
