// Stands in for MvvmCross.ViewModels.IMvxViewModelLoader / MvxViewModelLoader of MvvmCross: makes a view model for a request and runs its start of life.
using MvvmCross.Exceptions;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request);

        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter parameter);
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            return Load(request, false, default(object));
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter parameter)
        {
            return Load(request, true, parameter);
        }

        /// <summary>
        /// An instance request gives back its instance as it is. Otherwise the view model is built
        /// by the container (constructor injection), then Init(ParameterValues), Prepare(),
        /// Prepare(parameter) and Initialize() run; InitializeTask holds the running Initialize.
        /// </summary>
        private static IMvxViewModel Load<TParameter>(MvxViewModelRequest request, bool hasParameter, TParameter parameter)
        {
            if (request is MvxViewModelInstanceRequest { ViewModelInstance: not null } instanceRequest)
            {
                return instanceRequest.ViewModelInstance;
            }

            if (Mvx.IoCProvider.IoCConstruct(request.ViewModelType) is not IMvxViewModel viewModel)
            {
                throw new MvxException($"{request.ViewModelType?.FullName} is not a view model");
            }

            viewModel.Init(new MvxBundle(request.ParameterValues));
            viewModel.Prepare();
            if (hasParameter)
            {
                if (viewModel is not IMvxViewModel<TParameter> withParameter)
                {
                    throw new MvxException($"{request.ViewModelType.FullName} takes no parameter of type {typeof(TParameter).Name}");
                }

                withParameter.Prepare(parameter);
            }

            viewModel.InitializeTask = viewModel.Initialize();
            return viewModel;
        }
    }
}
