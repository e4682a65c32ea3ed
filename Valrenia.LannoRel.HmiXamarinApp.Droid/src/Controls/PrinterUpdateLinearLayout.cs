/*
 * A linear layout that shows one object: setting Source wraps it in a one-item list, so the
 * printer update adapter inflates a single child whose layout depends on the object's type.
 */
using Android.Content;
using Android.Util;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge;
using MvvmCross.Platforms.Android.Binding.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Controls
{
    public class PrinterUpdateLinearLayout : MvxLinearLayout
    {
        public new object Source
        {
            get
            {
                // Expects the one-item list from the setter; an empty list makes ElementAt throw.
                return ItemsSource.Cast<Object>().ElementAt(0);
            }
            set
            {
                ItemsSource = new List<Object>() { value };
            }
        }

        public PrinterUpdateLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs, new PrinterUpdateLayoutAdapter(context))
        {
        }

    }
}
