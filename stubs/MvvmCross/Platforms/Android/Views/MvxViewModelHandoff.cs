// Stands in for MvvmCross's Android view model hand-over between presenter and views (MvxAndroidViewModelRequestTranslator and the views' OnViewCreate, no type the app names).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using MvvmCross.Logging;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// An intent for a view model's activity carries the view model's type; a loaded view model
    /// waits in IMvxMultipleViewModelCache under a tag the intent carries as well, a plain request
    /// carries its parameter values instead (the activity then loads its view model itself).
    /// </summary>
    internal static class MvxViewModelHandoff
    {
        public const string ViewModelTypeExtra = "MvxViewModelType";
        public const string ViewModelTagExtra = "MvxViewModelTag";
        public const string ParametersExtra = "MvxViewModelParameters";

        public static void PutRequest(Intent intent, MvxViewModelRequest request)
        {
            if (request is MvxViewModelInstanceRequest { ViewModelInstance: not null } instanceRequest)
            {
                var viewModel = instanceRequest.ViewModelInstance;
                var tag = Guid.NewGuid().ToString("N");
                Mvx.IoCProvider.Resolve<IMvxMultipleViewModelCache>().Cache(viewModel, tag);
                intent.PutExtra(ViewModelTypeExtra, viewModel.GetType().AssemblyQualifiedName);
                intent.PutExtra(ViewModelTagExtra, tag);
                return;
            }

            intent.PutExtra(ViewModelTypeExtra, request.ViewModelType.AssemblyQualifiedName);
            if (request.ParameterValues != null && request.ParameterValues.Count > 0)
            {
                var parameters = new Bundle();
                foreach (var pair in request.ParameterValues)
                {
                    parameters.PutString(pair.Key, pair.Value);
                }

                intent.PutExtra(ParametersExtra, parameters);
            }
        }

        /// <summary>
        /// The view model the intent hands over (taken out of the cache), else one the loader makes
        /// for the intent's view model type (or viewModelType when the intent names none or one that
        /// does not fit); null when there is no type.
        /// </summary>
        public static IMvxViewModel LoadFromIntent(Intent intent, Type viewModelType)
        {
            var namedType = intent?.GetStringExtra(ViewModelTypeExtra) is string typeName ? Type.GetType(typeName) : null;
            if (namedType != null && (viewModelType == null || viewModelType.IsAssignableFrom(namedType)))
            {
                var tag = intent.GetStringExtra(ViewModelTagExtra);
                if (tag != null && Mvx.IoCProvider.TryResolve<IMvxMultipleViewModelCache>(out var cache)
                    && cache.GetAndClear(namedType, tag) is IMvxViewModel cached)
                {
                    return cached;
                }

                viewModelType = namedType;
            }

            if (viewModelType == null || viewModelType.IsInterface || viewModelType.IsAbstract)
            {
                return null;
            }

            var parameters = intent?.GetBundleExtra(ParametersExtra);
            var values = parameters?.KeySet().ToDictionary(k => k, k => parameters.GetString(k)) ?? new Dictionary<string, string>();
            return Load(new MvxViewModelRequest(viewModelType, new MvxBundle(values)));
        }

        /// <summary>Loads (constructs, prepares, initializes) the view model of a request.</summary>
        public static IMvxViewModel Load(MvxViewModelRequest request)
        {
            if (!Mvx.IoCProvider.TryResolve<IMvxViewModelLoader>(out var loader))
            {
                MvxLog.Warning($"No view model loader (is the setup initialized?) to make {request.ViewModelType?.Name}");
                return null;
            }

            return loader.LoadViewModel(request);
        }
    }
}
