// Stands in for AndroidX.AppCompat.Widget.AppCompatSpinner of Xamarin.AndroidX.AppCompat: a Spinner.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace AndroidX.AppCompat.Widget
{
    public partial class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected AppCompatSpinner(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
