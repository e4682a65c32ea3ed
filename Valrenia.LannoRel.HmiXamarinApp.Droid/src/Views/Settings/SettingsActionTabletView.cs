/*
 * Shows the settings-action list on tablets as a dialog fragment over the MainViewModel activity,
 * and guards one numeric text field in it. As the recycler adds item views, the first one that
 * holds a modify_value_edittext field gets two text handlers. One records the text before each
 * edit; the other puts that text back when an edit does not parse as a number. The Back key is
 * sent to the view model's BackCommand, and the handlers are detached when the view is destroyed.
 */
using System.Globalization;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Valrenia.LannoRel.HmiXamarinApp.Core.Extension;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Settings;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters.TemplateSelectors;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.Settings
{
    [TabletView]
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(MainViewModel), AddToBackStack = false, Cancelable = true, IsCacheableFragment = false)]
    [Register("SettingsActionTabletView")]
    public class SettingsActionTabletView : BasePhoneFullscreenDialogFragment<SettingsActionViewModel>, IDialogInterfaceOnKeyListener
    {
        private MvxRecyclerView _lstSettingsItem;
        private EditText _feedLengthEditText;
        private string _previousFeedLengthValue;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view returned by the base is not used. The layout below is inflated through the
            // binding context so that the MvvmCross bindings in settings_action_view are applied.
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.settings_action_view, null);
            _lstSettingsItem = view.FindViewById<MvxRecyclerView>(Resource.Id.lstSettingsItem);
            _lstSettingsItem.ItemTemplateSelector = new SettingsTemplateSelector();
            _lstSettingsItem.AddItemDecoration(new MarginItemDecoration(Resources.GetDimension(Resource.Dimension.second_item_inapp_right_margin).ToInt32()));
            // Key events reach OnKey before the dialog's own cancel handling runs.
            Dialog.SetOnKeyListener(this);
            // Each added child is searched until the feed-length field is found; see
            // OnRecyclerChildAdded.
            _lstSettingsItem.ChildViewAdded += OnRecyclerChildAdded;
            return view;
        }

        private void OnRecyclerChildAdded(object sender, ViewGroup.ChildViewAddedEventArgs args)
        {
            // Once the field has been found, later children are ignored, so the handlers are
            // attached only once.
            if (_feedLengthEditText is not null)
            {
                return;
            }

            var child = args.Child;
            _feedLengthEditText = child.FindViewById<EditText>(Resource.Id.modify_value_edittext);

            // If a child has no such field, the reference stays null and the next added child is
            // searched.
            if (_feedLengthEditText is null)
            {
                return;
            }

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

            if (newDate == _previousFeedLengthValue)
            {
                return;
            }

            // An empty field is left as it is, so the user can clear it before typing a new
            // number.
            if (newDate.IsNullOrEmpty())
            {
                return;
            }

            // The Number style with the current culture accepts a sign, a decimal point and group
            // separators. For example, in en-US "1,250.5" passes, while "12a" fails and is
            // replaced by the text saved before the edit.
            if (!double.TryParse(newDate, NumberStyles.Number, CultureInfo.CurrentCulture, out var _))
            {
                _feedLengthEditText.Text = _previousFeedLengthValue;
            }

            // The caret is moved to the end after every edit that reaches this point, whether it
            // was kept or reverted.
            _feedLengthEditText.SetSelection(_feedLengthEditText.Length());
        }

        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                ViewModel.BackCommand.Execute(null);
                // Returning true consumes the key, so the dialog does not also cancel itself. Any
                // other key returns false and keeps its default handling.
                return true;
            }

            return false;
        }

        public override void OnDestroyView()
        {
            if (_lstSettingsItem != null)
            {
                _lstSettingsItem.ChildViewAdded -= OnRecyclerChildAdded;
            }

            if (_feedLengthEditText is not null)
            {
                _feedLengthEditText.BeforeTextChanged -= SaveCurrentFeedLengthValue;
                _feedLengthEditText.AfterTextChanged -= ValidateNewFeedLength;
                _previousFeedLengthValue = null;
            }

            base.OnDestroyView();
        }
    }
}
