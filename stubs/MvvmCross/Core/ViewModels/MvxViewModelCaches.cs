// Stands in for MvvmCross's view model caches (IMvxSingleViewModelCache, IMvxMultipleViewModelCache and their classes): hold a view model until its view picks it up.
using System;
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
    public interface IMvxSingleViewModelCache
    {
    }

    public interface IMvxMultipleViewModelCache
    {
        void Cache(IMvxViewModel toCache, string viewModelTag = "singleInstanceCache");

        IMvxViewModel GetAndClear(Type viewModelType, string viewModelTag = "singleInstanceCache");
    }

    public class MvxSingleViewModelCache : IMvxSingleViewModelCache
    {
    }

    /// <summary>
    /// View models kept by their type and a tag (a fragment tag, an intent's key ...).
    /// </summary>
    public class MvxMultipleViewModelCache : IMvxMultipleViewModelCache
    {
        private readonly Dictionary<(Type, string), IMvxViewModel> _cached = new Dictionary<(Type, string), IMvxViewModel>();

        public void Cache(IMvxViewModel toCache, string viewModelTag = "singleInstanceCache")
        {
            lock (_cached)
            {
                _cached[(toCache.GetType(), viewModelTag)] = toCache;
            }
        }

        public IMvxViewModel GetAndClear(Type viewModelType, string viewModelTag = "singleInstanceCache")
        {
            lock (_cached)
            {
                return _cached.Remove((viewModelType, viewModelTag), out var cached) ? cached : null;
            }
        }
    }
}
