// Stands in for MvvmCross's source steps (MvvmCross.Binding.Bindings.SourceSteps): the view-model side of a binding.
using System;
using System.Collections.Generic;

namespace MvvmCross.Binding.Bindings.Source
{
    /// <summary>
    /// A value read from the data context (a path, a literal, a converter or Format over other
    /// steps). GetValue gives MvxBindingConstant.UnsetValue when the value cannot be had.
    /// </summary>
    public interface IMvxSourceStep : IDisposable
    {
        object DataContext { get; set; }

        /// <summary>Raised when the value may have changed.</summary>
        event EventHandler Changed;

        object GetValue();

        /// <summary>Writes a value back (two-way bindings); steps that cannot do nothing.</summary>
        void SetValue(object value);
    }

    /// <summary>
    /// A step over inner steps: the data context goes to all of them, and a change of any is a
    /// change of this one.
    /// </summary>
    public abstract class MvxSourceStep : IMvxSourceStep
    {
        private object _dataContext;

        protected MvxSourceStep(IReadOnlyList<IMvxSourceStep> innerSteps)
        {
            InnerSteps = innerSteps;
            foreach (var step in innerSteps)
            {
                step.Changed += OnInnerChanged;
            }
        }

        public event EventHandler Changed;

        protected IReadOnlyList<IMvxSourceStep> InnerSteps { get; }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var step in InnerSteps)
                {
                    step.DataContext = value;
                }
            }
        }

        public abstract object GetValue();

        public virtual void SetValue(object value)
        {
        }

        public void Dispose()
        {
            foreach (var step in InnerSteps)
            {
                step.Changed -= OnInnerChanged;
                step.Dispose();
            }
        }

        private void OnInnerChanged(object sender, EventArgs e)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
