/*
 * Chooses the dialog theme by device: the app's Theme_Dialog style on phones and the platform's
 * default dialog style without action bar elsewhere. Theme is sealed, so subclasses cannot replace
 * this choice.
 */
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    public class BasePhoneFullscreenDialogFragment<T> : BaseDialogFragment<T>
            where T : class, IMvxViewModel
    {
        public sealed override int Theme => GetStyleBasedOnDevice();

        private int GetStyleBasedOnDevice()
        {
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                return Resource.Style.Theme_Dialog;
            }
            else
            {
                return Android.Resource.Style.ThemeDeviceDefaultDialogNoActionBar;
            }
        }
    }
}
