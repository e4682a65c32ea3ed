// Stands in for MvvmCross.Platforms.Android.Presenters.Attributes.MvxDialogFragmentPresentationAttribute of MvvmCross: the view is a dialog fragment over a host activity.
using System;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    /// <summary>
    /// The dialog is shown on the activity of ActivityHostViewModelType (the presenter shows that
    /// view model's activity first when another one is on top), or on whatever activity is on top
    /// when no host type is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class MvxDialogFragmentPresentationAttribute : Attribute
    {
        public MvxDialogFragmentPresentationAttribute()
        {
        }

        public MvxDialogFragmentPresentationAttribute(Type activityHostViewModelType)
        {
            ActivityHostViewModelType = activityHostViewModelType;
        }

        /// <summary>The view model whose activity hosts the dialog; null for the top activity.</summary>
        public Type ActivityHostViewModelType { get; set; }

        /// <summary>The showing transaction goes on the host's back stack (Back pops the dialog).</summary>
        public bool AddToBackStack { get; set; }

        /// <summary>The user may cancel the dialog (Back, a touch outside); that closes its view model.</summary>
        public bool Cancelable { get; set; } = true;

        /// <summary>Accepted as given; every presentation makes a new fragment.</summary>
        public bool IsCacheableFragment { get; set; }
    }
}
