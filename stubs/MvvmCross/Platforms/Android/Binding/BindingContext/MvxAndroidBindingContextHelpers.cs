// Stands in for MvvmCross.Platforms.Android.Binding.BindingContext's BindingInflate extensions of MvvmCross: inflating a bound layout in an activity or fragment.
using Android.Views;
using MvvmCross.Exceptions;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public static class MvxAndroidBindingContextHelpers
    {
        /// <summary>
        /// Inflates the layout with the owner's binding context (its DataContext is the view
        /// model); the view is attached to viewGroup when one is given.
        /// </summary>
        public static View BindingInflate(this IMvxAndroidBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
        {
            return AndroidBindingContext(owner).BindingInflate(resourceId, viewGroup);
        }

        private static IMvxAndroidBindingContext AndroidBindingContext(IMvxAndroidBindingContextOwner owner)
        {
            return owner.BindingContext as IMvxAndroidBindingContext
                ?? throw new MvxException($"{owner.GetType().Name} has no Android binding context to inflate with");
        }
    }
}
