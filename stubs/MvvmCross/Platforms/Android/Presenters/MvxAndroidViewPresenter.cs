// Stands in for MvvmCross.Platforms.Android.Presenters.MvxAndroidViewPresenter of MvvmCross: shows a view model's activity or dialog fragment and closes it again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Fragment.App;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Presenters
{
    /// <summary>
    /// Show picks the view of the request's view model: among the views of the view assemblies
    /// made for it, the first whose MvxConditionalConventionalAttribute conditions hold
    /// (PhoneView/TabletView). Then by its kind and presentation attribute:
    /// - an activity (MvxActivityPresentation, or none): CreateIntentForRequest's explicit intent,
    ///   started from the current top activity, or from the application context (with NewTask)
    ///   when there is none; the loaded view model waits for the activity in
    ///   IMvxMultipleViewModelCache under a tag the intent carries;
    /// - a dialog fragment (MvxDialogFragmentPresentation, or none): a new fragment with the view
    ///   model, shown with Show(SupportFragmentManager, its type's name) on the top activity when
    ///   that is the host (the activity of ActivityHostViewModelType; any activity when no host is
    ///   named). When another activity is on top, the host's activity is shown first and the dialog
    ///   follows once a host activity resumes.
    /// Close finishes the activity, or dismisses (removes) the fragment, that shows the view model.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        private readonly List<PendingDialog> _pendingDialogs = new List<PendingDialog>();
        private MvxViewsContainer _viewsContainer;
        private bool _listeningForHosts;

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            AndroidViewAssemblies = androidViewAssemblies?.ToList() ?? new List<Assembly>();
        }

        protected IEnumerable<Assembly> AndroidViewAssemblies { get; }

        protected MvxViewsContainer ViewsContainer => _viewsContainer ??= new MvxViewsContainer(AndroidViewAssemblies);

        /// <summary>The registered IMvxAndroidCurrentTopActivity's activity, else the last one that came up.</summary>
        protected virtual Activity CurrentActivity
        {
            get
            {
                var activity = Mvx.IoCProvider.TryResolve<IMvxAndroidCurrentTopActivity>(out var topActivity) ? topActivity.Activity : null;
                return activity.IsActivityDead() ? MvxAndroidLifetimeMonitor.Instance?.TopActivity : activity;
            }
        }

        protected virtual Context ApplicationContext =>
            Mvx.IoCProvider.TryResolve<IMvxAndroidGlobals>(out var globals) ? globals.ApplicationContext : Application.Context;

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = ViewsContainer.GetViewType(request.ViewModelType);
            if (typeof(Activity).IsAssignableFrom(viewType))
            {
                return Task.FromResult(ShowActivity(request));
            }

            if (typeof(DialogFragment).IsAssignableFrom(viewType))
            {
                return Task.FromResult(ShowDialogFragment(viewType, request));
            }

            MvxLog.Warning($"Cannot present {viewType.FullName} for {request.ViewModelType.Name}: only activities and dialog fragments can be shown on their own");
            return Task.FromResult(false);
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            if (_pendingDialogs.RemoveAll(p => p.ViewModel == viewModel) > 0)
            {
                return Task.FromResult(true);
            }

            foreach (var activity in LivingActivities())
            {
                if (activity is IMvxView view && view.ViewModel == viewModel)
                {
                    activity.Finish();
                    return Task.FromResult(true);
                }

                if (activity is FragmentActivity fragmentActivity && CloseFragment(fragmentActivity.SupportFragmentManager, viewModel))
                {
                    return Task.FromResult(true);
                }
            }

            MvxLog.Warning($"Close: no view shows {viewModel.GetType().Name}");
            return Task.FromResult(false);
        }

        /// <summary>
        /// An explicit intent to the view of the request's view model, with NewTask, carrying the
        /// view model (or the request's parameters) for the activity.
        /// </summary>
        protected virtual Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var viewType = ViewsContainer.GetViewType(request.ViewModelType);
            var intent = new Intent(ApplicationContext, viewType);
            intent.AddFlags(ActivityFlags.NewTask);
            MvxViewModelHandoff.PutRequest(intent, request);
            return intent;
        }

        protected virtual bool ShowActivity(MvxViewModelRequest request)
        {
            var intent = CreateIntentForRequest(request);
            var activity = CurrentActivity;
            if (!activity.IsActivityDead())
            {
                activity.StartActivity(intent);
            }
            else
            {
                intent.AddFlags(ActivityFlags.NewTask);
                ApplicationContext.StartActivity(intent);
            }

            return true;
        }

        protected virtual bool ShowDialogFragment(Type viewType, MvxViewModelRequest request)
        {
            var attribute = viewType.GetCustomAttribute<MvxDialogFragmentPresentationAttribute>(true)
                ?? new MvxDialogFragmentPresentationAttribute();
            var viewModel = (request as MvxViewModelInstanceRequest)?.ViewModelInstance ?? MvxViewModelHandoff.Load(request);
            var dialog = new PendingDialog(viewType, attribute, viewModel);
            var hostType = attribute.ActivityHostViewModelType;
            var top = CurrentActivity as FragmentActivity;
            if (top != null && (hostType == null || IsHost(top, hostType)))
            {
                ShowDialog(top, dialog);
                return true;
            }

            if (top != null && !typeof(IMvxViewModel).IsAssignableFrom(hostType))
            {
                MvxLog.Warning($"{viewType.Name}: the host {hostType.Name} is no view model and not the top activity; shown on {top.GetType().Name}");
                ShowDialog(top, dialog);
                return true;
            }

            _pendingDialogs.Add(dialog);
            ListenForHosts();
            if (hostType != null && typeof(IMvxViewModel).IsAssignableFrom(hostType))
            {
                ShowActivity(new MvxViewModelRequest(hostType));
            }

            return true;
        }

        private void ShowDialog(FragmentActivity host, PendingDialog dialog)
        {
            var fragment = (DialogFragment)Activator.CreateInstance(dialog.ViewType);
            if (fragment is IMvxView view)
            {
                view.ViewModel = dialog.ViewModel;
            }

            fragment.Cancelable = dialog.Attribute.Cancelable;
            var tag = dialog.ViewType.Name;
            if (dialog.Attribute.AddToBackStack)
            {
                var transaction = host.SupportFragmentManager.BeginTransaction();
                transaction.AddToBackStack(tag);
                fragment.Show(transaction, tag);
            }
            else
            {
                fragment.Show(host.SupportFragmentManager, tag);
            }
        }

        /// <summary>The activity shows the host view model (or is of the host type when a view type is named).</summary>
        private static bool IsHost(Activity activity, Type hostType)
        {
            return (activity is IMvxView view && hostType.IsInstanceOfType(view.ViewModel)) || hostType.IsInstanceOfType(activity);
        }

        private void ListenForHosts()
        {
            var monitor = MvxAndroidLifetimeMonitor.Instance;
            if (_listeningForHosts || monitor == null)
            {
                return;
            }

            _listeningForHosts = true;
            monitor.ActivityResumed += OnActivityResumed;
        }

        private void OnActivityResumed(object sender, Activity activity)
        {
            if (activity is not FragmentActivity host || activity.IsActivityDead())
            {
                return;
            }

            foreach (var dialog in _pendingDialogs.ToList())
            {
                var hostType = dialog.Attribute.ActivityHostViewModelType;
                if (hostType == null || IsHost(host, hostType))
                {
                    _pendingDialogs.Remove(dialog);
                    ShowDialog(host, dialog);
                }
            }
        }

        /// <summary>The living activities, the top one first.</summary>
        private IEnumerable<Activity> LivingActivities()
        {
            var activities = (MvxAndroidLifetimeMonitor.Instance?.Activities ?? Array.Empty<Activity>()).Reverse().ToList();
            var current = CurrentActivity;
            if (current != null && !activities.Contains(current))
            {
                activities.Insert(0, current);
            }

            return activities;
        }

        private static bool CloseFragment(FragmentManager manager, IMvxViewModel viewModel)
        {
            var fragment = manager.Fragments.FirstOrDefault(f => f is IMvxView view && view.ViewModel == viewModel);
            if (fragment == null)
            {
                return false;
            }

            if (fragment is DialogFragment dialogFragment)
            {
                dialogFragment.Dismiss();
            }
            else
            {
                manager.BeginTransaction().Remove(fragment).CommitAllowingStateLoss();
            }

            return true;
        }

        private sealed class PendingDialog
        {
            public PendingDialog(Type viewType, MvxDialogFragmentPresentationAttribute attribute, IMvxViewModel viewModel)
            {
                ViewType = viewType;
                Attribute = attribute;
                ViewModel = viewModel;
            }

            public Type ViewType { get; }

            public MvxDialogFragmentPresentationAttribute Attribute { get; }

            public IMvxViewModel ViewModel { get; }
        }
    }
}
