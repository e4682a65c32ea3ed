// Stands in for MvvmCross.Platforms.Android.Views.MvxActivity (and MvxActivity<TViewModel>) of MvvmCross: an activity showing a view model, with its bindings.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// OnCreate makes sure the setup has run, then takes the view model the presenter handed over
    /// (through IMvxMultipleViewModelCache and the intent) or loads one of the activity's view
    /// model type, makes it the DataContext and calls its ViewCreated. The lifecycle goes on to the
    /// view model: OnStart → ViewAppearing, OnResume → ViewAppeared, OnPause → ViewDisappearing,
    /// OnStop → ViewDisappeared, OnDestroy → ViewDestroyed(IsFinishing), after which the bindings
    /// are cleared. SetContentView(int) inflates the layout with its MvxBind bindings. Activity
    /// results also go to the registered IMvxIntentResultSink.
    /// </summary>
    public class MvxActivity : AppCompatActivity, IMvxView, IMvxAndroidBindingContextOwner, IMvxLayoutInflaterHolder
    {
        private IMvxViewModel _viewModel;

        public MvxActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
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

        /// <summary>The view model type this activity loads when none is handed over; null for none.</summary>
        protected virtual Type ViewModelType => null;

        /// <summary>Inflates the layout with its bindings (DataContext: the view model) and shows it.</summary>
        public override void SetContentView(int layoutResID)
        {
            var view = this.BindingInflate(layoutResID, null);
            SetContentView(view);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(savedInstanceState);
            if (ViewModel == null)
            {
                var viewModel = MvxViewModelHandoff.LoadFromIntent(Intent, ViewModelType);
                if (viewModel != null)
                {
                    ViewModel = viewModel;
                }
            }

            ViewModel?.ViewCreated();
        }

        protected override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            ViewModel?.ViewDestroyed(IsFinishing);
            base.OnDestroy();
            BindingContext?.ClearAllBindings();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (Mvx.IoCProvider.TryResolve<IMvxIntentResultSink>(out var sink))
            {
                sink.OnResult(new MvxIntentResultEventArgs(requestCode, resultCode, data));
            }
        }
    }

    public class MvxActivity<TViewModel> : MvxActivity, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        protected override Type ViewModelType => typeof(TViewModel);
    }
}
