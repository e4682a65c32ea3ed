/*
 * Phone counterpart of the settings-action screen: a single-task, portrait activity that shows the
 * same settings list and guards the same feed-length field. Item views added to the recycler are
 * searched for modify_value_edittext. The first match gets handlers that remember the text before
 * each edit and revert an edit that is not a number. Back goes to the view model's BackCommand,
 * and OnDestroy detaches the handlers.
 */
using System.Globalization;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Valrenia.LannoRel.HmiXamarinApp.Core.Extension;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Settings;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters.TemplateSelectors;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.DroidX.RecyclerView;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.Settings
{
    [PhoneView]
    [Activity(LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.SensorPortrait, Theme = "@style/AppTheme.NoActionBar")]
    public class SettingsActionView : BaseActivity<SettingsActionViewModel>
    {
        private MvxRecyclerView _lstSettingsItem;
        private EditText _feedLengthEditText;
        private string _previousFeedLengthValue;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.settings_action_view);

            _lstSettingsItem = FindViewById<MvxRecyclerView>(Resource.Id.lstSettingsItem);
            _lstSettingsItem.ItemTemplateSelector = new SettingsTemplateSelector();
            _lstSettingsItem.AddItemDecoration(new MarginItemDecoration(Resources.GetDimension(Resource.Dimension.second_item_inapp_right_margin).ToInt32()));
            // Children are checked as they are added until the field turns up.
            _lstSettingsItem.ChildViewAdded += OnRecyclerChildAdded;
        }

        private void OnRecyclerChildAdded(object sender, ViewGroup.ChildViewAddedEventArgs args)
        {
            if (_feedLengthEditText is not null)
            {
                return;
            }

            var child = args.Child;
            _feedLengthEditText = child.FindViewById<EditText>(Resource.Id.modify_value_edittext);

            if (_feedLengthEditText is null)
            {
                return;
            }

            // The field's current text is the fallback value until the first edit replaces it.
            _previousFeedLengthValue = _feedLengthEditText.Text;
            _feedLengthEditText.BeforeTextChanged += SaveCurrentFeedLengthValue;
            _feedLengthEditText.AfterTextChanged += ValidateNewFeedLength;
        }

        private void SaveCurrentFeedLengthValue(object sender, TextChangedEventArgs e)
        {
            _previousFeedLengthValue = e.Text?.ToString();
        }

        private void ValidateNewFeedLength(object sender, AfterTextChangedEventArgs e)
        {
            var newDate = e.Editable.ToString();

            // Handling is skipped when the text equals the saved value, for example after an edit
            // that left the string unchanged.
            if (newDate == _previousFeedLengthValue)
            {
                return;
            }

            if (newDate.IsNullOrEmpty())
            {
                return;
            }

            // Parsing follows the device culture, so in a culture that uses a comma as the decimal
            // separator "2,5" is accepted. Text that fails to parse is replaced by the value saved
            // before the edit.
            if (!double.TryParse(newDate, NumberStyles.Number, CultureInfo.CurrentCulture, out var _))
            {
                _feedLengthEditText.Text = _previousFeedLengthValue;
            }

            _feedLengthEditText.SetSelection(_feedLengthEditText.Length());
        }

        protected override void OnDestroy()
        {
            if(_lstSettingsItem != null)
            {
                _lstSettingsItem.ChildViewAdded -= OnRecyclerChildAdded;
            }

            if (_feedLengthEditText is not null)
            {
                _feedLengthEditText.BeforeTextChanged -= SaveCurrentFeedLengthValue;
                _feedLengthEditText.AfterTextChanged -= ValidateNewFeedLength;
                _previousFeedLengthValue = null;
            }

            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            // The base is not called, so the system default does not run and Back does only what
            // BackCommand does.
            ViewModel.BackCommand.Execute(null);
        }
    }
}
