/*
 * Shows an information dialog whose close-button colour follows the view model's button style. For
 * the multi-button style, the message alignment also follows the view model. The content is bound
 * through MvvmCross, and only this styling is set in code.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Controls;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Plugin.CurrentActivity;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [MvxDialogFragmentPresentation(AddToBackStack = false, Cancelable = true, IsCacheableFragment = false)]
    [Android.Runtime.Register ("InformationDialogView")]
    public class InformationDialogView : BaseDialogFragment<InformationDialogViewModel>
    {
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            var view = this.BindingInflate(Resource.Layout.information_dialog_view, null);
            
            var cancelButton = view.FindViewById<Button>(Resource.Id.information_dialog_close_button);
            
            // This local helper resolves a colour resource against the current context and paints
            // the close button with it.
            void SetButtonsBackgroundColor(int colorId)
            {
                var color = ContextCompat.GetColor(Context, colorId);
                var backgroundColor = new Android.Graphics.Color(color);
                cancelButton.SetBackgroundColor(backgroundColor);
            }

            var message = view.FindViewById<TextView>(Resource.Id.information_dialog_message);

            // One-button dialogs get a green button. Multi-button dialogs get a blue button, with
            // the message left-aligned or centred depending on LeftAlignment. Any other style
            // value throws, so a new enum member needs a case here before it can be shown.
            switch (ViewModel.DialogButtonsStyle)
            {
                case EDialogButtonsStyle.OneButton:
                    SetButtonsBackgroundColor(Resource.Color.dialog_button_green);
                    break;

                case EDialogButtonsStyle.MultiButton:
                    SetButtonsBackgroundColor(Resource.Color.dialog_button_blue);
                    message.Gravity = ViewModel.LeftAlignment ? GravityFlags.Left : GravityFlags.CenterHorizontal;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            return view;
        }
    }
}
