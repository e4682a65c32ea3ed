/*
 * Shows and hides a modal progress dialog through IsVisible, using a custom layout when LayoutId
 * is set and the default progress_indicator layout otherwise. Because the dialog is held in a
 * static field, visibility is shared by all instances: showing it through one makes IsVisible true
 * on every other, and any of them can dismiss it.
 */
using Android.App;
using Android.Content;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Controls
{
    public class ProgressIndicator
    {
        private Context context;
        /// <summary>
        /// -1 means no custom layout was chosen.
        /// </summary>
        private int layoutId = -1;

        public int LayoutId
        {
            get
            {
                return layoutId;
            }
            set
            {
                layoutId = value;
            }
        }

        public bool IsVisible
        {
            get
            {
                return progressDialog != null;
            }
            set
            {
                // Setting the current value again does nothing, so the dialog is never created
                // twice or dismissed when absent.
                if (value != IsVisible)
                {
                    if (value)
                    {
                        progressDialog = new Dialog(context, Resource.Style.Dialog);
                        // The title feature has to be requested before SetContentView adds content
                        // to the window.
                        progressDialog.Window.RequestFeature(Android.Views.WindowFeatures.NoTitle);
                        progressDialog.SetCancelable(false);
                        if(layoutId != -1)
                        {
                            progressDialog.SetContentView(layoutId);
                        }
                        else
                        {
                            progressDialog.SetContentView(Resource.Layout.progress_indicator);
                        }
                        progressDialog.Show();
                    }
                    else
                    {
                        progressDialog.Dismiss();
                        progressDialog = null;
                    }
                }
            }
        }

        private static Dialog progressDialog;

        public ProgressIndicator(Context context)
        {
            this.context = context;
        }
    }
}
