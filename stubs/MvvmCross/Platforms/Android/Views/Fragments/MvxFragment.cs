// Stands in for MvvmCross.Platforms.Android.Views.Fragments.MvxFragment (and MvxFragment<TViewModel>) of MvvmCross: a fragment showing a view model, with its bindings.
using System;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    /// <summary>
    /// The view model is set by whoever adds the fragment (the presenter, the pager adapter);
    /// otherwise OnCreate loads one of the fragment's view model type. OnCreate → ViewCreated,
    /// OnStart → ViewAppearing, OnResume → ViewAppeared, OnPause → ViewDisappearing, OnStop →
    /// ViewDisappeared, OnDestroy → ViewDestroyed (finishing unless the activity stays and the
    /// fragment is not being removed). OnDestroyView clears the bindings of the view.
    /// </summary>
    public class MvxFragment : Fragment, IMvxView, IMvxAndroidBindingContextOwner, IMvxLayoutInflaterHolder
    {
        private IMvxViewModel _viewModel;

        public MvxFragment()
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

        /// <summary>The inflater of the activity the fragment is attached to.</summary>
        public LayoutInflater LayoutInflater => global::Android.Views.LayoutInflater.From(RequireContext());

        protected virtual Type ViewModelType => null;

        /// <summary>
        /// Inflates the layout with its bindings (DataContext: the view model), attached to
        /// viewGroup when one is given (also reachable as the owner extension).
        /// </summary>
        public View BindingInflate(int resourceId, ViewGroup viewGroup)
        {
            return MvxAndroidBindingContextHelpers.BindingInflate(this, resourceId, viewGroup);
        }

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
    }

    public class MvxFragment<TViewModel> : MvxFragment, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        protected override Type ViewModelType => typeof(TViewModel);
    }

    /// <summary>What the fragment views share about their view models.</summary>
    internal static class MvxFragmentViewModels
    {
        public static void EnsureViewModel(IMvxView view, Type viewModelType)
        {
            if (view.ViewModel == null && viewModelType != null && !viewModelType.IsAbstract && !viewModelType.IsInterface)
            {
                view.ViewModel = MvxViewModelHandoff.Load(new MvxViewModelRequest(viewModelType));
            }
        }

        /// <summary>The fragment goes for good: it is removed, or its activity finishes.</summary>
        public static bool IsFinishing(Fragment fragment)
        {
            return fragment.IsRemoving || fragment.Activity == null || fragment.Activity.IsFinishing;
        }
    }
}
