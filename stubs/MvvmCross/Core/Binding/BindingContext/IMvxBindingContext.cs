// Stands in for MvvmCross.Binding.BindingContext (IMvxDataConsumer, IMvxBindingContext, IMvxBindingContextOwner) of MvvmCross: the bindings of one view.
using System;
using System.Collections.Generic;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Parse;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }

    /// <summary>
    /// Holds a view's bindings; setting DataContext hands it to all of them.
    /// </summary>
    public interface IMvxBindingContext : IMvxDataConsumer, IDisposable
    {
        /// <summary>Makes, registers and starts (on the current DataContext) one binding per description.</summary>
        IReadOnlyList<IMvxUpdateableBinding> AddBindings(object target, IEnumerable<MvxBindingDescription> descriptions, object clearKey = null);

        /// <summary>Disposes the bindings registered under that clear key, or of that target.</summary>
        void ClearBindings(object clearKeyOrTarget);

        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }
}
