/*
 * Shows a print job's progress in a full-screen MvvmCross dialog fragment and changes its layout
 * as the view model's Status changes. OnCreateView inflates the layout, finds the child views,
 * creates the bindings for the counters, material and queue info, and then draws the current
 * status. After that, each Status change notification goes through UpdatePrintStatus to one of the
 * To…State methods. Each of those sets three ViewSwitchers: spinner or image, counter texts or one
 * message, and one button or two. Button commands are rebound per state through clear-binding keys
 * that CreateBindings first registered. The handler subscribed in OnCreateView is removed in
 * OnDestroyView.
 */
using System;
using System.ComponentModel;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using AndroidX.Core.Content;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess.PrintingErrors.Common;
using Valrenia.LannoRel.HmiXamarinApp.Core.Extension.Enums;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Extensions.Enums;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.Dialogs.PrintingDialog
{
  /// <summary>
  /// MvvmCross's presenter shows this view as a dialog fragment, and Register gives the managed
  /// class the Java name it is known by on the Android side.
  /// </summary>
  [MvxDialogFragmentPresentation]
  [Register("PrintingProcessDialogView")]
  public sealed class PrintingProcessDialogView : BasePhoneFullscreenDialogFragment<PrintingProcessDialogViewModel>
  {
    /// <summary>
    /// These are child indices inside each ViewSwitcher, so they must follow the order of the
    /// children in the dialog_printing_process layout; a wrong index shows the wrong child.
    /// </summary>
    private const int ButtonSwitcherSingleButtonId = 0;
    private const int ButtonSwitcherTwoButtonsId = 1;

    private const int TextSwitcherManyStringsId = 0;
    private const int TextSwitcherSingleStringId = 1;

    private const int ProgressIndicatorSwitcherSpinnerId = 0;
    private const int ProgressIndicatorSwitcherImageId = 1;

    /// <summary>
    /// Used as the explicit binding target for the close ImageButton, whose command binding names
    /// the Click event directly.
    /// </summary>
    private const string ClickViewPropertyName = nameof(Button.Click);
    
    /// <summary>
    /// The keys are looked up in the "HmiPrinterStatus" text source; the resulting strings are read
    /// once, in the constructor.
    /// </summary>
    private const string OkLocalizationKey = "Ok";
    private const string DoneLocalizationKey= "Done";
    private const string CancelLocalizationKey = "Cancel";
    private const string RepeatLocalizationKey = "Repeat";
    /// <summary>
    /// The "Page" and "Copy" texts are used as format patterns in the Format binding expressions of
    /// CreateBindings, with the printed and total counts as arguments.
    /// </summary>
    private const string OfLabelsLocalizationKey = "Page";
    private const string OfCopiesLocalizationKey = "Copy";
    private const string PrintingLocalizationKey = "Printing";
    private const string TryAgainLocalizationKey = "TryAgain";
    private const string PreparingLocalizationKey = "Preparing";
    private const string MaterialHeaderLocalizationKey = "MaterialHeader";
    private const string QueuedHeaderLocalizationKey = "JobsQueuedHeader";
    private const string CompletedMessageLocalizationKey = "PrintingCompletedMessage";

    private readonly string _okLocalizedString;
    private readonly string _doneLocalizedString;
    private readonly string _cancelLocalizedString;
    private readonly string _repeatLocalizedString;
    private readonly string _printingLocalizedString;
    private readonly string _ofLabelsLocalizedString;
    private readonly string _ofCopiesLocalizedString;
    private readonly string _tryAgainLocalizedString;
    private readonly string _preparingLocalizedString;
    private readonly string _queuedHeaderLocalizedString;
    private readonly string _materialHeaderLocalizedString;
    private readonly string _completedMessageLocalizedString;

    /// <summary>
    /// These hold view model property names taken with nameof, so the string binding expressions
    /// and the Status check follow any rename of those properties.
    /// </summary>
    private readonly string _statusPropertyName;
    private readonly string _jobsQueuedPropertyName;
    private readonly string _copiesPrintedPropertyName;
    private readonly string _labelsPrintedPropertyName;
    private readonly string _copiesInPrintingPropertyName;
    private readonly string _labelsInPrintingPropertyName;

    /// <summary>
    /// Built with an empty namespace and the "HmiPrinterStatus" type name, and all the dialog's
    /// texts are looked up through it.
    /// </summary>
    private readonly IMvxLanguageBinder _hmiStatusTextSource =
      new MvxLanguageBinder(string.Empty, "HmiPrinterStatus");

    /// <summary>
    /// These are resolved from color resources in OnCreateView, because a Context is needed, and
    /// are then used by ShowSingleButton to style the single button.
    /// </summary>
    private Color _blueColor;
    private Color _lightGrayColor;
    private Color _greenSelectedColor;
    
    private Button _singleButton;
    private Button _primaryButton;
    private Button _secondaryButton;

    private ImageButton _closeButton;

    private TextView _labelsTextView;
    private TextView _copiesTextView;
    private TextView _materialTextView;
    private TextView _oneStringTextView;
    private TextView _jobsQueuedTextView;
    private TextView _printingHeaderTextView;
    private TextView _materialHeaderTextView;
    private TextView _jobsQueuedHeaderTextView;

    private ImageView _progressIndicatorImageView;

    private ViewSwitcher _buttonsViewSwitcher;
    private ViewSwitcher _progressTextViewSwitcher;
    private ViewSwitcher _progressIndicatorViewSwitcher;

    /// <summary>
    /// The localized strings are fetched here, before any view exists, so a language change after
    /// construction does not reach this instance.
    /// </summary>
    public PrintingProcessDialogView()
    {
      _okLocalizedString = _hmiStatusTextSource.GetText(OkLocalizationKey);
      _doneLocalizedString = _hmiStatusTextSource.GetText(DoneLocalizationKey);
      _cancelLocalizedString = _hmiStatusTextSource.GetText(CancelLocalizationKey);
      _repeatLocalizedString = _hmiStatusTextSource.GetText(RepeatLocalizationKey);
      _printingLocalizedString = _hmiStatusTextSource.GetText(PrintingLocalizationKey);
      _ofLabelsLocalizedString = _hmiStatusTextSource.GetText(OfLabelsLocalizationKey);
      _ofCopiesLocalizedString = _hmiStatusTextSource.GetText(OfCopiesLocalizationKey);
      _tryAgainLocalizedString = _hmiStatusTextSource.GetText(TryAgainLocalizationKey);
      _preparingLocalizedString = _hmiStatusTextSource.GetText(PreparingLocalizationKey);
      _queuedHeaderLocalizedString = _hmiStatusTextSource.GetText(QueuedHeaderLocalizationKey);
      _materialHeaderLocalizedString = _hmiStatusTextSource.GetText(MaterialHeaderLocalizationKey);
      _completedMessageLocalizedString = _hmiStatusTextSource.GetText(CompletedMessageLocalizationKey);
      
      _statusPropertyName = nameof(PrintingProcessDialogViewModel.Status);
      _jobsQueuedPropertyName = nameof(PrintingProcessDialogViewModel.JobsInQueue);
      _copiesPrintedPropertyName = nameof(PrintingProcessDialogViewModel.CopiesPrinted);
      _labelsPrintedPropertyName = nameof(PrintingProcessDialogViewModel.LabelsPrinted);
      _copiesInPrintingPropertyName = nameof(PrintingProcessDialogViewModel.CopiesInPrinting);
      _labelsInPrintingPropertyName = nameof(PrintingProcessDialogViewModel.LabelsInPrinting);
    }

    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
    {
      // The base call's returned view is discarded, and the dialog's content is the view inflated
      // below with BindingInflate.
      base.OnCreateView(inflater, container, savedInstanceState);

      // This subscription is added on every view creation and is paired with the removal in
      // OnDestroyView, so each live view has one handler.
      ViewModel.PropertyChanged += OnViewModelPropertyChanged;
      
      var view = this.BindingInflate(Resource.Layout.dialog_printing_process, null);

      _singleButton = view.FindViewById<Button>(Resource.Id.dssbPrinting_process_single_button);
      _primaryButton = view.FindViewById<Button>(Resource.Id.dssbPrinting_process_primary_cancel_button);
      _secondaryButton = view.FindViewById<Button>(Resource.Id.dssbPrinting_process_secondary_repeat_button);
      _closeButton = view.FindViewById<ImageButton>(Resource.Id.dssbPrinting_process_close_button);
      _labelsTextView = view.FindViewById<TextView>(Resource.Id.dssbPrinting_process_labels_counter_text_view);
      _copiesTextView = view.FindViewById<TextView>(Resource.Id.dssbPrinting_process_copies_counter_text_view);
      _materialTextView = view.FindViewById<TextView>(Resource.Id.dssbPrinting_process_info_material_name_text_view);
      _oneStringTextView = view.FindViewById<TextView>(Resource.Id.dssbPrinting_process_one_string_text_view);
      _jobsQueuedTextView = view.FindViewById<TextView>(Resource.Id.dssbPrinting_process_info_queued_text_view);
      _printingHeaderTextView = view.FindViewById<TextView>(Resource.Id.dssbPrinting_process_printing_text_view);
      _materialHeaderTextView = view.FindViewById<TextView>(Resource.Id.dssbPrinting_process_info_material_name_header_text_view);
      _jobsQueuedHeaderTextView = view.FindViewById<TextView>(Resource.Id.dssbPrinting_process_info_queued_header_text_view);
      _progressIndicatorViewSwitcher = view.FindViewById<ViewSwitcher>(Resource.Id.vsPrinting_process_progress_indicator_switcher);
      _buttonsViewSwitcher = view.FindViewById<ViewSwitcher>(Resource.Id.vsPrinting_process_buttons_switcher);
      _progressTextViewSwitcher = view.FindViewById<ViewSwitcher>(Resource.Id.vsPrinting_process_center_texts_switcher);
      _progressIndicatorImageView = view.FindViewById<ImageView>(Resource.Id.ivPrinting_process_progress_center_image_view);

      // ContextCompat returns a packed ARGB int, which is wrapped in Android.Graphics.Color for
      // SetBackgroundColor and SetTextColor.
      var greenSelectedColorValue = ContextCompat.GetColor(Context, Resource.Color.mtrl_color_green_selected);
      _greenSelectedColor = new Color(greenSelectedColorValue);

      var lightGrayColorValue = ContextCompat.GetColor(Context, Resource.Color.mtrl_color_gray_light);
      _lightGrayColor = new Color(lightGrayColorValue);
        
      var blueColorValue = ContextCompat.GetColor(Context, Resource.Color.mtrl_color_blue_very_light);
      _blueColor = new Color(blueColorValue);
      
      // The header texts stay the same in every state, so they are set once here and not bound.
      _printingHeaderTextView.Text = _printingLocalizedString;
      _materialHeaderTextView.Text = _materialHeaderLocalizedString;
      _jobsQueuedHeaderTextView.Text = _queuedHeaderLocalizedString;

      // This must run after every FindViewById above, because the bindings and the first
      // UpdatePrintStatus use those fields; UpdatePrintStatus then rebinds the buttons to suit the
      // current status.
      CreateBindings();
      UpdatePrintStatus();

      return view;
    }

    public override void OnDestroyView()
    {
      ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
      base.OnDestroyView();
    }

    /// <summary>
    /// Only Status changes are handled here; counter and text updates reach the views through the
    /// bindings made in CreateBindings.
    /// </summary>
    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case var _ when e.PropertyName == _statusPropertyName:
        {
          UpdatePrintStatus();
          break;
        }
      }
    }

    /// <summary>
    /// It runs once at view creation and again on each Status change, so every state method must
    /// work from whatever state was shown before. Closed leaves the views as they are, and any
    /// status not listed throws.
    /// </summary>
    private void UpdatePrintStatus()
    {
      switch(ViewModel.Status)
      {
        case EPrintingDialogStatus.Preparing:
        {
          ToPreparingState();
          break;
        }
        case EPrintingDialogStatus.Printing:
        {
          ToPrintingState();
          break;
        }
        case EPrintingDialogStatus.Interrupted:
        {
          ToInterruptedState();
          break;
        }
        case EPrintingDialogStatus.Completed:
        {
          ToCompletedState();
          break;
        }
        case EPrintingDialogStatus.Closed:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    #region StateActions

    /// <summary>
    /// Shows the spinner and the "Preparing" message, with one light-gray Cancel button bound to
    /// CancelPrintingCommand.
    /// </summary>
    private void ToPreparingState()
    {
      ShowProgressSpinner();
      ShowSingleStringTextView(_preparingLocalizedString);
      ShowSingleButton(
        EPrintingProcessDialogSingleButtonStyle.White,
        _cancelLocalizedString, vm => vm.CancelPrintingCommand);
    }

    /// <summary>
    /// It matches Preparing except that the counter texts replace the single message, and their
    /// values come from the Format bindings.
    /// </summary>
    private void ToPrintingState()
    {
      ShowProgressSpinner();
      ShowPrintingProgressTextViews();
      ShowSingleButton(
        EPrintingProcessDialogSingleButtonStyle.White,
        _cancelLocalizedString, vm => vm.CancelPrintingCommand);
    }

    /// <summary>
    /// The error decides the image, the message (built with the material name) and the buttons. The
    /// button count is shifted down by one: a count of 1 gives 0 and one OK button, and any other
    /// count, such as 2 giving 1, falls to default and shows Try again and Cancel.
    /// </summary>
    private void ToInterruptedState()
    {
      var error = ViewModel.Error;
      var printingError = error.ErrorValue;
      var isError = printingError == EPrintingError.SystemError;
      var errorText = error.ToMessage(ViewModel.MaterialName);
      var errorImageId = printingError.ToImageId();
      var buttonsCount = printingError.ToDialogButtonsCount() - 1;
      
      ShowProgressImageView(errorImageId);
      ShowSingleStringTextView(errorText);

      switch (buttonsCount)
      {
        // With one button, a SystemError binds OK to DismissWarningCommand, and any other error
        // binds it to CloseCommand.
        case 0 when isError:
        {
          ShowSingleButton(
            EPrintingProcessDialogSingleButtonStyle.Blue,
            _okLocalizedString, vm => vm.DismissWarningCommand);
          break;
        }
        case 0:
        {
          ShowSingleButton(
            EPrintingProcessDialogSingleButtonStyle.Blue,
            _okLocalizedString, vm => vm.CloseCommand);
          break;
        }
        default:
        {
          ShowButtons(
            _tryAgainLocalizedString, _cancelLocalizedString, 
            vm => vm.TryAgainCommand, vm => vm.CancelPrintingCommand);
          break;
        }
      }
    }

    /// <summary>
    /// Done closes the dialog through CloseCommand, and Repeat runs RepeatLastPrintCommand.
    /// </summary>
    private void ToCompletedState()
    {
      ShowProgressImageView(Resource.Drawable.ic_done);
      ShowSingleStringTextView(_completedMessageLocalizedString);
      ShowButtons(
        _doneLocalizedString, _repeatLocalizedString, 
        vm => vm.CloseCommand, vm => vm.RepeatLastPrintCommand);
    }

    #endregion
    
    private void ShowProgressSpinner()
    {
      // Because every Status change reapplies its whole state, each Show helper checks the current
      // child or text first and changes it only when it differs.
      if (_progressIndicatorViewSwitcher.DisplayedChild != ProgressIndicatorSwitcherSpinnerId)
      {
        _progressIndicatorViewSwitcher.DisplayedChild = ProgressIndicatorSwitcherSpinnerId;
      }
    }
    
    /// <summary>
    /// The drawable for imageId is loaded only to compare its constant state with the one currently
    /// shown; drawables from the same resource normally share that state, so the image is set again
    /// only when it really changes.
    /// </summary>
    private void ShowProgressImageView(int imageId)
    {
      var currentDrawable = _progressIndicatorImageView.Drawable;
      var currentConstantState = currentDrawable.GetConstantState();

      var newDrawable = ContextCompat.GetDrawable(Context, imageId);
      var newConstantState = newDrawable.GetConstantState();
      
      if (currentConstantState != newConstantState)
      {
        _progressIndicatorImageView.SetImageResource(imageId);
      }
      
      if (_progressIndicatorViewSwitcher.DisplayedChild != ProgressIndicatorSwitcherImageId)
      {
        _progressIndicatorViewSwitcher.DisplayedChild = ProgressIndicatorSwitcherImageId;
      }
    }

    /// <summary>
    /// The message is set before the switcher flips, so the single-string child never appears with
    /// the previous state's text.
    /// </summary>
    private void ShowSingleStringTextView(string text)
    {
      if (_oneStringTextView.Text != text)
      {
        _oneStringTextView.Text = text;
      }

      if (_progressTextViewSwitcher.DisplayedChild != TextSwitcherSingleStringId)
      {
        _progressTextViewSwitcher.DisplayedChild = TextSwitcherSingleStringId;
      }
    }

    private void ShowPrintingProgressTextViews()
    {
      if (_progressTextViewSwitcher.DisplayedChild != TextSwitcherManyStringsId)
      {
        _progressTextViewSwitcher.DisplayedChild = TextSwitcherManyStringsId;
      }
    }

    /// <summary>
    /// The Blue style gives a _greenSelectedColor background with white text, and the White style
    /// gives a light-gray background with _blueColor text; any other style throws before any
    /// binding changes.
    /// </summary>
    private void ShowSingleButton(EPrintingProcessDialogSingleButtonStyle style, string text, 
      System.Linq.Expressions.Expression<Func<PrintingProcessDialogViewModel, object>> command)
    {
      if (_singleButton.Text != text)
      {
        _singleButton.Text = text;
      }
      
      switch (style)
      {
        case EPrintingProcessDialogSingleButtonStyle.Blue:
        {
          _singleButton.SetBackgroundColor(_greenSelectedColor);
          _singleButton.SetTextColor(Color.White);
          break;
        }
        case EPrintingProcessDialogSingleButtonStyle.White:
        {
          _singleButton.SetBackgroundColor(_lightGrayColor);
          _singleButton.SetTextColor(_blueColor);
          break;
        }
        default:
          throw new ArgumentOutOfRangeException(nameof(style), style, null);
      }
      
      // The field name is the clear-binding key, matching the
      // WithClearBindingKey(nameof(_singleButton)) used in CreateBindings, so the earlier command
      // binding is the one removed.
      RebindButtonsCommand(_singleButton, nameof(_singleButton), command);
      
      if (_buttonsViewSwitcher.DisplayedChild != ButtonSwitcherSingleButtonId)
      {
        _buttonsViewSwitcher.DisplayedChild = ButtonSwitcherSingleButtonId;
      }
    }

    /// <summary>
    /// The primary and secondary buttons are rebound one after another under their own keys, and
    /// only then does the switcher show the two-button child.
    /// </summary>
    private void ShowButtons(
      string primaryText, string secondaryText, 
      System.Linq.Expressions.Expression<Func<PrintingProcessDialogViewModel, object>> primaryCommand,
      System.Linq.Expressions.Expression<Func<PrintingProcessDialogViewModel, object>> secondaryCommand)
    {
      if (_primaryButton.Text != primaryText)
      {
        _primaryButton.Text = primaryText;
      }
      
      RebindButtonsCommand(_primaryButton, nameof(_primaryButton), primaryCommand);

      if (_secondaryButton.Text != secondaryText)
      {
        _secondaryButton.Text = secondaryText;
      }
      
      RebindButtonsCommand(_secondaryButton, nameof(_secondaryButton), secondaryCommand);
      
      if (_buttonsViewSwitcher.DisplayedChild != ButtonSwitcherTwoButtonsId)
      {
        _buttonsViewSwitcher.DisplayedChild = ButtonSwitcherTwoButtonsId;
      }
    }

    // Because default layout return GONE state
    // for not visible views, it needs rebinding
    // to recount group size and positions again
    // after some buttons visibility changed. 
    private void RebindButtonsCommand(Button button, string buttonName,
      System.Linq.Expressions.Expression<Func<PrintingProcessDialogViewModel, object>> command)
    {
      // This removes only the bindings registered under this key, so the close button's binding,
      // which has no key, and the text bindings are left alone.
      this.ClearBindings(buttonName);
      
      // No For is given, so the command is bound to the button's default binding target, as in
      // CreateBindings.
      var set = this.CreateBinding<Button>(button);

      {
        set
          .To(command)
          .WithClearBindingKey(buttonName)
          .Apply();
      }
    }

    /// <summary>
    /// This is the initial wiring: the buttons get keyed default commands and texts that a state
    /// change may later replace. The close button, counters, material name and queue count keep the
    /// same bindings for the life of the view.
    /// </summary>
    private void CreateBindings()
    {
      var set = this.CreateBindingSet<PrintingProcessDialogView, PrintingProcessDialogViewModel>();

      set.Bind(_singleButton)
        .To(vm => vm.CancelPrintingCommand)
        .WithClearBindingKey(nameof(_singleButton));
      
      _singleButton.Text = _cancelLocalizedString;

      set.Bind(_primaryButton)
        .To(vm => vm.CloseCommand)
        .WithClearBindingKey(nameof(_primaryButton));
      
      _primaryButton.Text = _doneLocalizedString;

      set.Bind(_secondaryButton)
        .To(vm => vm.RepeatLastPrintCommand)
        .WithClearBindingKey(nameof(_secondaryButton));
      
      _secondaryButton.Text = _repeatLocalizedString;

      set.Bind(_closeButton)
        .For(ClickViewPropertyName)
        .To(vm => vm.CloseCommand);

      // Builds an MvvmCross binding expression in which Format uses the localized text as the
      // pattern and LabelsPrinted and LabelsInPrinting as its arguments; changing either property
      // updates the text.
      var labelsText = $"Format('{_ofLabelsLocalizedString}', {_labelsPrintedPropertyName}, {_labelsInPrintingPropertyName})";
      set.Bind(_labelsTextView)
        .To(labelsText);
        
      var copiesText = $"Format('{_ofCopiesLocalizedString}', {_copiesPrintedPropertyName}, {_copiesInPrintingPropertyName})";
      set.Bind(_copiesTextView)
        .To(copiesText);

      set.Bind(_materialTextView)
        .To(vm => vm.MaterialName);

      set.Bind(_jobsQueuedTextView)
        .To(vm => vm.JobsInQueue);

      // None of the bindings in this set is active until Apply is called, so every Bind must come
      // before it.
      set.Apply();
    }
  }
}
