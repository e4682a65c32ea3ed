// Stands in for MvvmCross.Platforms.Android.Binding.BindingContext (IMvxAndroidBindingContext, IMvxAndroidBindingContextOwner, IMvxLayoutInflaterHolder) of MvvmCross: binding contexts that inflate layouts.
using Android.Views;
using MvvmCross.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>Gives the inflater a binding context inflates with (an activity, a fragment).</summary>
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    /// <summary>
    /// A binding context whose BindingInflate applies the layout's MvxBind attributes, the
    /// bindings made in it with its DataContext.
    /// </summary>
    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        View BindingInflate(int resourceId, ViewGroup viewGroup);
    }

    /// <summary>An activity or fragment whose BindingContext is an IMvxAndroidBindingContext.</summary>
    public interface IMvxAndroidBindingContextOwner : IMvxBindingContextOwner
    {
    }
}
