// Stands in for MvvmCross.Navigation.MvxNavigationService of MvvmCross: loads view models and hands them to the presenter.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Navigation.Cache;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    /// <summary>
    /// Each Navigate turns into a loaded view model and an instance request that carries the
    /// request's parameter and presentation values. That request goes to the presenter, which is
    /// resolved from the container and called on the main thread. The navigation then waits for the
    /// view model's InitializeTask. The result form puts a completion source on the view model, and
    /// Close(viewModel, result) fills it before closing.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        public MvxNavigationService(IMvxNavigationCache navigationCache, IMvxViewModelLoader viewModelLoader)
        {
            ViewModelLoader = viewModelLoader;
        }

        protected IMvxViewModelLoader ViewModelLoader { get; }

        /// <summary>The presenter the platform registered, looked up at each call.</summary>
        protected virtual IMvxViewPresenter Presenter => Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

        public Task<bool> Navigate(MvxViewModelRequest request, IMvxBundle presentationBundle = null)
        {
            AddPresentationValues(request, presentationBundle);
            return Show(ViewModelLoader.LoadViewModel(request), request);
        }

        public Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null)
        {
            return Navigate(new MvxViewModelRequest(viewModelType, null, presentationBundle));
        }

        /// <summary>
        /// Shows a view model made by the caller; Prepare and Initialize run first unless a loader
        /// already ran them.
        /// </summary>
        public Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null)
        {
            if (viewModel.InitializeTask == null)
            {
                viewModel.Prepare();
                viewModel.InitializeTask = viewModel.Initialize();
            }

            return Show(viewModel, new MvxViewModelRequest(viewModel.GetType(), null, presentationBundle));
        }

        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel
        {
            return Navigate(typeof(TViewModel), presentationBundle);
        }

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter>
        {
            var request = new MvxViewModelRequest(typeof(TViewModel), null, presentationBundle);
            return Show(ViewModelLoader.LoadViewModel(request, param), request);
        }

        public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var request = new MvxViewModelRequest(typeof(TViewModel), null, presentationBundle);
            return ShowForResult<TResult>(ViewModelLoader.LoadViewModel(request, param), request);
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            return MvxMainThread.Run(() => Presenter.Close(viewModel));
        }

        public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result)
        {
            viewModel.CloseCompletionSource?.TrySetResult(result);
            return Close(viewModel);
        }

        /// <summary>
        /// The presenter gets an instance request with the request's values, on the main thread;
        /// the navigation ends when the view model's Initialize has run.
        /// </summary>
        private async Task<bool> Show(IMvxViewModel viewModel, MvxViewModelRequest request)
        {
            var instanceRequest = new MvxViewModelInstanceRequest(viewModel)
            {
                ParameterValues = request.ParameterValues,
                PresentationValues = request.PresentationValues
            };
            var shown = await MvxMainThread.Run(() => Presenter.Show(instanceRequest));
            if (viewModel.InitializeTask != null)
            {
                await viewModel.InitializeTask;
            }

            return shown;
        }

        /// <summary>
        /// Completes with the value given to Close(viewModel, result), or default(TResult) when
        /// the view model's view went away without one.
        /// </summary>
        private async Task<TResult> ShowForResult<TResult>(IMvxViewModel viewModel, MvxViewModelRequest request)
        {
            var closed = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            ((IMvxViewModelResult<TResult>)viewModel).CloseCompletionSource = closed;
            await Show(viewModel, request);
            try
            {
                return await closed.Task is TResult result ? result : default;
            }
            catch (TaskCanceledException)
            {
                return default;
            }
        }

        private static void AddPresentationValues(MvxViewModelRequest request, IMvxBundle presentationBundle)
        {
            if (presentationBundle == null)
            {
                return;
            }

            request.PresentationValues ??= new Dictionary<string, string>();
            foreach (var pair in presentationBundle.Data)
            {
                request.PresentationValues[pair.Key] = pair.Value;
            }
        }
    }
}
