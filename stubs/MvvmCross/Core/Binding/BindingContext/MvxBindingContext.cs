// Stands in for MvvmCross.Binding.BindingContext.MvxBindingContext / MvxTaskBasedBindingContext of MvvmCross: a view's bindings and their data context.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Parse;

namespace MvvmCross.Binding.BindingContext
{
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<(object Target, object ClearKey, IMvxUpdateableBinding Binding)> _bindings =
            new List<(object, object, IMvxUpdateableBinding)>();

        private object _dataContext;

        public MvxBindingContext()
        {
        }

        public MvxBindingContext(object dataContext)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var entry in _bindings.ToList())
                {
                    entry.Binding.DataContext = value;
                }

                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void RegisterBinding(object target, IMvxUpdateableBinding binding, object clearKey = null)
        {
            _bindings.Add((target, clearKey, binding));
        }

        public IReadOnlyList<IMvxUpdateableBinding> AddBindings(object target, IEnumerable<MvxBindingDescription> descriptions, object clearKey = null)
        {
            var bindings = new List<IMvxUpdateableBinding>();
            foreach (var description in descriptions)
            {
                var binding = new MvxFullBinding(target, description);
                RegisterBinding(target, binding, clearKey);
                binding.DataContext = DataContext;
                bindings.Add(binding);
            }

            return bindings;
        }

        public IReadOnlyList<IMvxUpdateableBinding> AddBindings(object target, string bindingText, object clearKey = null)
        {
            return AddBindings(target, MvxBindingTextParser.Parse(bindingText), clearKey);
        }

        public virtual void ClearBindings(object clearKeyOrTarget)
        {
            if (clearKeyOrTarget == null)
            {
                return;
            }

            var cleared = _bindings.Where(e => Equals(e.ClearKey, clearKeyOrTarget) || ReferenceEquals(e.Target, clearKeyOrTarget)).ToList();
            _bindings.RemoveAll(cleared.Contains);
            cleared.ForEach(e => e.Binding.Dispose());
        }

        public virtual void ClearAllBindings()
        {
            var cleared = _bindings.ToList();
            _bindings.Clear();
            cleared.ForEach(e => e.Binding.Dispose());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearAllBindings();
            }
        }
    }

    /// <summary>
    /// The binding context the views use; it binds as MvxBindingContext does (the name is the one
    /// the app's linker list keeps).
    /// </summary>
    public class MvxTaskBasedBindingContext : MvxBindingContext
    {
        public MvxTaskBasedBindingContext()
        {
        }

        public MvxTaskBasedBindingContext(object dataContext) : base(dataContext)
        {
        }
    }
}
