/*
 * Shows alerts and dialogs on the current top activity for the core notification service: a simple
 * Acr.UserDialogs alert, dialogs with optional cancel and accept buttons, one with a single-line
 * text field, and a pick list of strings. Each call resolves the top activity anew, so dialogs
 * attach to whichever activity is in front at that moment. Builders are created on the calling
 * thread and shown through RunOnUiThread; the list dialog is shown directly.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Acr.UserDialogs;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Widget;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies
{
    public class DroidNotificator : Java.Lang.Object, INotificator, IDialogInterfaceOnDismissListener
    {
        private Action dimisAction;
        /// <summary>
        /// Resolved on every access. It can be null when no activity is in front, and only the
        /// simple ShowAlert checks for that.
        /// </summary>
        private Activity TopActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
        public void ShowAlert(string message)
            => TopActivity?.RunOnUiThread(() => UserDialogs.Instance.Alert(message));

        public void ShowAlertWithTextField(string title, string message, string btnCancel, string btnAccept, string textPlaceholder, string prefiledText = null, Action cancelAction = null, Action<string> acceptAction = null)
        {
            var alert = new AlertDialog.Builder(TopActivity);
            EditText textEditText = new EditText(TopActivity);
            if (!string.IsNullOrEmpty(title))
            {
                alert.SetTitle(title);
            }
            if (!string.IsNullOrEmpty(message))
            {
                alert.SetMessage(message);
            }
            // The text field and its layout are attached only when message is non-empty, so
            // textPlaceholder and prefiledText take effect only then.
            if (!string.IsNullOrEmpty(message))
            {
                // Margins are given in dp and scaled by density: at density 2.0 they become 38,
                // 10, 28 and 10 pixels.
                float dpi = TopActivity.Resources.DisplayMetrics.Density;
                LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                lp.SetMargins((int)(19 * dpi), (int)(5 * dpi), (int)(14 * dpi), (int)(5 * dpi));
                LinearLayout ll = new LinearLayout(TopActivity);
                ll.Orientation = Orientation.Vertical;
                textEditText.Hint = textPlaceholder;
                textEditText.SetSingleLine();
                ll.AddView(textEditText, lp);
                if(!string.IsNullOrWhiteSpace(prefiledText))
                {
                    textEditText.Text = prefiledText;
                    // Selecting the prefilled text lets the first keystroke replace it.
                    textEditText.SelectAll();
                }
                alert.SetView(ll);
            }
            if (!string.IsNullOrEmpty(btnCancel))
            {
                // A button appears only when its label is non-empty. Tapping it closes the dialog,
                // and the action runs only when one was supplied.
                alert.SetNegativeButton(btnCancel, (sender, e) =>
                {
                    if (cancelAction != null)
                    {
                        cancelAction();
                        alert.Dispose();
                    }
                });
            }
            if (!string.IsNullOrEmpty(btnAccept))
            {
                alert.SetPositiveButton(btnAccept, (sender, e) =>
                {
                    if (acceptAction != null)
                    {
                        // The accept action receives the field's text as it is when the button is
                        // tapped.
                        acceptAction(textEditText.Text);
                        alert.Dispose();
                    }
                });
            }

            TopActivity.RunOnUiThread(() => alert.Show());
        }

        public void ShowAlert(string title, string message, string btnCancel, string btnAccept, Action cancelAction, Action acceptAction)
        {
            var alert = new AlertDialog.Builder(TopActivity);
            if (!string.IsNullOrEmpty(title))
            {
                alert.SetTitle(title);
            }
            if (!string.IsNullOrEmpty(message))
            {
                alert.SetMessage(message);
            }
            if (!string.IsNullOrEmpty(btnCancel))
            {
                alert.SetNegativeButton(btnCancel, (sender, e) =>
                {
                    if (cancelAction != null)
                    {
                        cancelAction();
                        alert.Dispose();
                    }
                });
            }
            if (!string.IsNullOrEmpty(btnAccept))
            {
                alert.SetPositiveButton(btnAccept, (sender, e) =>
                {
                    if (acceptAction != null)
                    {
                        acceptAction();
                        alert.Dispose();
                    }
                });
            }

            TopActivity.RunOnUiThread(() => alert.Show());
        }

        public void ShowAlertList(List<string> emails, string title, string btnCancel, Action<string> acceptAction)
        {
            // Copies the list into an array for SetItems, which takes a string array.
            String[] emailsArray = new String[emails.Count];
            AlertDialog alertDialog = null;
            for (int i = 0; i < emails.Count; i++)
            {
                emailsArray[i] = emails[i];
            }
            AlertDialog.Builder builder = new AlertDialog.Builder(TopActivity);
            builder.SetTitle(title);
            builder.SetNegativeButton(btnCancel, (sender, arg) => builder.SetOnDismissListener(this));
            // e.Which is the tapped row's index, so the action gets the matching string from the
            // original list.
            builder.SetItems(emailsArray, (object sender, DialogClickEventArgs e) => acceptAction(emails[e.Which]));
            alertDialog = builder.Create();
            alertDialog.Show();
            
        }

        /// <summary>
        /// Runs dimisAction when a dialog that registered this listener is dismissed; nothing
        /// happens while it is null.
        /// </summary>
        public void OnDismiss(IDialogInterface dialog)
        {
            if(dimisAction != null)
                dimisAction();
        }
    }
}
