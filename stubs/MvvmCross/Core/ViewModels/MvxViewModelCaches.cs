// Stands in for MvvmCross's view model caches (IMvxSingleViewModelCache, IMvxMultipleViewModelCache and their classes): hold a view model until its view picks it up.
using System;
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
    public interface IMvxSingleViewModelCache
    {
        /// <summary>Keeps one view model, replacing the one kept before.</summary>
        void Cache(IMvxViewModel toCache);

        /// <summary>The kept view model (or null); the cache is empty afterwards.</summary>
        IMvxViewModel GetAndClear();
    }

    public interface IMvxMultipleViewModelCache
    {
        void Cache(IMvxViewModel toCache, string viewModelTag = "singleInstanceCache");

        IMvxViewModel GetAndClear(Type viewModelType, string viewModelTag = "singleInstanceCache");

        T GetAndClear<T>(string viewModelTag = "singleInstanceCache") where T : IMvxViewModel;
    }

    public class MvxSingleViewModelCache : IMvxSingleViewModelCache
    {
        private readonly object _gate = new object();
        private IMvxViewModel _cached;

        public void Cache(IMvxViewModel toCache)
        {
            lock (_gate)
            {
                _cached = toCache;
            }
        }

        public IMvxViewModel GetAndClear()
        {
            lock (_gate)
            {
                var cached = _cached;
                _cached = null;
                return cached;
            }
        }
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

        public T GetAndClear<T>(string viewModelTag = "singleInstanceCache") where T : IMvxViewModel
        {
            return (T)GetAndClear(typeof(T), viewModelTag);
        }
    }
}
