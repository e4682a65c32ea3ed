/*
 * Lets MvvmCross convention-based registration use a class only on devices whose idiom is not
 * Tablet, unknown idioms included, the exact complement of TabletView.
 */
using MvvmCross.IoC;
using System;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Utils
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PhoneView : MvxConditionalConventionalAttribute
    {
        public override bool IsConditionSatisfied
        {
            get
            {
                return DeviceInfo.Idiom != DeviceIdiom.Tablet;

            }
        }
    }
}
