// Stands in for MvvmCross.Platforms.Android.Binding.BindingContext.MvxAndroidBindingContext of MvvmCross: the binding context of an Android view, inflating bound layouts.
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Exceptions;
using MvvmCross.Logging;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>
    /// BindingInflate inflates with a copy of the holder's inflater (or of the context's), whose
    /// ViewCreated hook reads each new view's MvxBind attribute (namespace res-auto) and adds its
    /// bindings to this context, so they get the DataContext now and whenever it changes. Binding
    /// text that does not parse is reported as a warning and that view stays unbound.
    /// </summary>
    public class MvxAndroidBindingContext : MvxTaskBasedBindingContext, IMvxAndroidBindingContext
    {
        public const string BindingAttributeName = "MvxBind";

        private readonly Context _context;

        public MvxAndroidBindingContext(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            _context = context;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        /// <summary>How many views the inflations of this context bound (the adapters check it).</summary>
        internal int BoundViewCount { get; private set; }

        public View BindingInflate(int resourceId, ViewGroup viewGroup)
        {
            return BindingInflate(resourceId, viewGroup, viewGroup != null);
        }

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var inflater = LayoutInflaterHolder?.LayoutInflater
                ?? (_context != null ? LayoutInflater.From(_context) : null)
                ?? throw new MvxException("The binding context has neither a layout inflater nor a context to inflate with");
            var bindingInflater = inflater.CloneInContext(_context ?? inflater.Context);
            bindingInflater.ViewCreated = OnViewCreated;
            return bindingInflater.Inflate(resourceId, viewGroup, attachToRoot);
        }

        protected virtual void OnViewCreated(View view, IAttributeSet attrs)
        {
            var bindingText = attrs?.GetAttributeValue(LayoutInflater.AppNamespace, BindingAttributeName);
            if (string.IsNullOrWhiteSpace(bindingText))
            {
                return;
            }

            try
            {
                AddBindings(view, bindingText);
                BoundViewCount++;
            }
            catch (MvxException exception)
            {
                MvxLog.Warning($"{attrs.PositionDescription}: {view.GetType().Name} not bound: {exception.Message}");
            }
        }
    }
}
