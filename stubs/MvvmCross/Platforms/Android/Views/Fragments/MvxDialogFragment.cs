// Stands in for MvvmCross.Platforms.Android.Views.Fragments.MvxDialogFragment (and MvxDialogFragment<TViewModel>) of MvvmCross: a dialog fragment showing a view model, with its bindings.
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    /// <summary>
    /// As MvxFragment (view model, bindings, lifecycle). When the user cancels the dialog (Back, a
    /// touch outside where allowed), its view model is closed through the navigation service, as if
    /// the view model had closed itself.
    /// </summary>
    public class MvxDialogFragment : DialogFragment, IMvxView, IMvxAndroidBindingContextOwner, IMvxLayoutInflaterHolder
    {
        private IMvxViewModel _viewModel;

        public MvxDialogFragment()
        {
            BindingContext = new MvxAndroidBindingContext(null, this);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        public LayoutInflater LayoutInflater => global::Android.Views.LayoutInflater.From(RequireContext());

        protected virtual Type ViewModelType => null;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MvxFragmentViewModels.EnsureViewModel(this, ViewModelType);
            ViewModel?.ViewCreated();
        }

        /// <summary>Makes no view; subclasses inflate theirs with this.BindingInflate(...).</summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return null;
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        public override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            BindingContext?.ClearAllBindings();
        }

        public override void OnDestroy()
        {
            ViewModel?.ViewDestroyed(MvxFragmentViewModels.IsFinishing(this));
            base.OnDestroy();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            if (ViewModel != null)
            {
                CloseViewModel(ViewModel);
            }
        }

        /// <summary>An exception of the close reaches the UI thread's unhandled-exception path.</summary>
        private static async void CloseViewModel(IMvxViewModel viewModel)
        {
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close(viewModel);
        }
    }

    public class MvxDialogFragment<TViewModel> : MvxDialogFragment, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        protected override Type ViewModelType => typeof(TViewModel);
    }
}
