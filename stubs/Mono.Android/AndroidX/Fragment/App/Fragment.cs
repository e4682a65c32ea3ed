// Stands in for AndroidX.Fragment.App.Fragment and DialogFragment of Xamarin.AndroidX.Fragment: parts of an activity whose lifecycle the fragment manager moves along with the activity's.
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public partial class Fragment : Java.Lang.Object
    {
        internal const int Initializing = 0;
        internal const int Created = 1;
        internal const int ViewCreated = 2;
        internal const int Started = 3;
        internal const int Resumed = 4;

        public Fragment()
        {
        }

        public FragmentActivity Activity => Host;

        public Context Context => Host;

        /// <summary>
        /// Throws while the fragment is not attached, as on Android.
        /// </summary>
        public Resources Resources => (Host ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.")).Resources;

        public string Tag { get; internal set; }

        /// <summary>
        /// The container view's id; 0 for a fragment without one (a dialog).
        /// </summary>
        public int Id => ContainerId;

        public View View { get; internal set; }

        public bool RetainInstance { get; set; }

        public bool IsRemoving { get; internal set; }

        internal FragmentActivity Host { get; set; }

        internal FragmentManager Manager { get; set; }

        internal int ContainerId { get; set; }

        internal int State { get; set; }

        public FragmentActivity RequireActivity()
        {
            return Host ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");
        }

        public Context RequireContext()
        {
            return RequireActivity();
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public override string ToString()
        {
            // Gives only the type name and tag; Android's Fragment.toString also includes the hash
            // code, the internal id and the container id.
            return GetType().Name + (Tag != null ? " tag=" + Tag : string.Empty);
        }

        /// <summary>
        /// Before OnCreateView (a dialog fragment makes its dialog here).
        /// </summary>
        internal virtual void BeforeCreateView()
        {
        }

        /// <summary>
        /// After OnActivityCreated (a dialog fragment puts the view into its dialog here).
        /// </summary>
        internal virtual void AfterActivityCreated()
        {
        }

        internal virtual void AfterDestroyView()
        {
        }
    }

    /// <summary>
    /// Shows its view in a Dialog of its own (when added without a container): made by OnCreateDialog before
    /// OnCreateView, shown in OnStart, hidden in OnStop, dismissed in OnDestroyView. Cancelling the dialog calls
    /// OnCancel; its dismissal calls OnDismiss, which removes the fragment.
    /// </summary>
    public partial class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        private bool cancelable = true;
        private bool viewDestroyed;
        private bool dismissed;
        private int backStackId = -1;

        public DialogFragment()
        {
        }

        public Dialog Dialog { get; private set; }

        public bool ShowsDialog { get; set; } = true;

        public bool Cancelable
        {
            get { return cancelable; }
            set
            {
                cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        /// <summary>
        /// The theme of the dialog OnCreateDialog makes; 0 for the default one.
        /// </summary>
        public virtual int Theme => 0;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Theme is 0 unless a subclass overrides it, whereas Android's getTheme returns the
            // theme passed to setStyle.
            return new Dialog(RequireActivity(), Theme);
        }

        public virtual void Show(FragmentManager manager, string tag)
        {
            dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            dismissed = false;
            transaction.Add(this, tag);
            viewDestroyed = false;
            backStackId = transaction.Commit();
            return backStackId;
        }

        public virtual void Dismiss()
        {
            DismissInternal(false);
        }

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        /// <summary>
        /// Removes the fragment unless its view is already gone.
        /// </summary>
        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!viewDestroyed)
            {
                DismissInternal(true);
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog != null)
            {
                viewDestroyed = false;
                Dialog.Show();
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        internal override void BeforeCreateView()
        {
            ShowsDialog = ContainerId == 0;
            if (ShowsDialog && Dialog == null)
            {
                Dialog = OnCreateDialog(null);
            }
        }

        internal override void AfterActivityCreated()
        {
            if (Dialog == null)
            {
                return;
            }
            if (View != null)
            {
                if (View.Parent != null)
                {
                    throw new Java.Lang.IllegalStateException("DialogFragment can not be attached to a container view");
                }
                Dialog.SetContentView(View);
            }
            Dialog.OwnerActivity = Host;
            Dialog.SetCancelable(cancelable);
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
        }

        internal override void AfterDestroyView()
        {
            if (Dialog == null)
            {
                return;
            }
            viewDestroyed = true;
            Dialog.SetOnDismissListener(null);
            Dialog.Dismiss();
            if (!dismissed)
            {
                OnDismiss(Dialog);
            }
            Dialog = null;
        }

        private void DismissInternal(bool fromOnDismiss)
        {
            if (dismissed)
            {
                return;
            }
            dismissed = true;
            if (Dialog != null)
            {
                Dialog.SetOnDismissListener(null);
                Dialog.Dismiss();
                if (!fromOnDismiss)
                {
                    OnDismiss(Dialog);
                }
            }
            viewDestroyed = true;
            if (Manager == null)
            {
                return;
            }
            if (backStackId >= 0)
            {
                // Pops only the top back-stack entry; Android's DialogFragment pops back to and
                // including the entry with this backStackId, even when other entries sit above it.
                Manager.PopBackStack();
                backStackId = -1;
            }
            else
            {
                Manager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
            }
        }
    }
}
