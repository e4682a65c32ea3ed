/*
 * Lets MvvmCross convention-based registration use a class only when the device idiom is Tablet,
 * as with LandscapeEditorView, whose phone counterpart EditorView carries PhoneView.
 */
using MvvmCross.IoC;
using System;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Utils
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class TabletView : MvxConditionalConventionalAttribute
    {
        public override bool IsConditionSatisfied
        {
            get
            {
                return DeviceInfo.Idiom == DeviceIdiom.Tablet;
            }
        }
    }
}
