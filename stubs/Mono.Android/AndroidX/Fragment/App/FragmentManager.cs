// Stands in for AndroidX.Fragment.App.FragmentManager and FragmentTransaction of Xamarin.AndroidX.Fragment: adds and removes fragments on the UI thread and moves them to their activity's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using AndroidHost.Ui;

namespace AndroidX.Fragment.App
{
    /// <summary>
    /// Fragment states follow the host activity: created with it, views made (OnCreateView, OnViewCreated,
    /// OnActivityCreated, the view added to its container) and started when it starts, resumed with it, and
    /// back down the same way. Commit queues a transaction for the UI thread; CommitNow runs it at once.
    /// </summary>
    public partial class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity host;
        private readonly List<Fragment> added = new List<Fragment>();
        private readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        private readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        private int hostState;
        private bool executing;

        internal FragmentManager(FragmentActivity host)
        {
            this.host = host;
            if (host.State != Activity.LifeState.Initialized)
            {
                DispatchHostState(host.State);
            }
        }

        /// <summary>
        /// The added fragments, in the order they were added.
        /// </summary>
        public IList<Fragment> Fragments => added.ToList();

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        /// <summary>
        /// The library throws IllegalStateException if this is called while transactions are
        /// already executing. This stub makes no such check, so a call from inside a fragment
        /// callback runs the queue at once.
        /// </summary>
        public bool ExecutePendingTransactions()
        {
            var any = false;
            while (pending.Count > 0)
            {
                var next = pending[0];
                pending.RemoveAt(0);
                Execute(next);
                any = true;
            }
            return any;
        }

        public void PopBackStack()
        {
            Looper.PostToMain(() => PopBackStackImmediate());
        }

        /// <summary>
        /// Reverses the last transaction put on the back stack; false when there is none.
        /// </summary>
        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (backStack.Count == 0)
            {
                return false;
            }
            var last = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            foreach (var op in Enumerable.Reverse(last.Ops))
            {
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Add:
                        RemoveFragment(op.Fragment);
                        break;
                    case FragmentTransaction.OpKind.Remove:
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        break;
                    case FragmentTransaction.OpKind.Replace:
                        RemoveFragment(op.Fragment);
                        foreach (var replaced in op.Replaced)
                        {
                            AddFragment(replaced, op.ContainerId, replaced.Tag);
                        }
                        break;
                }
            }
            return true;
        }

        internal int Enqueue(FragmentTransaction transaction)
        {
            pending.Add(transaction);
            Looper.PostToMain(() =>
            {
                if (pending.Remove(transaction))
                {
                    Execute(transaction);
                }
            });
            return transaction.AddToBackStackRequested ? backStack.Count : -1;
        }

        internal void ExecuteNow(FragmentTransaction transaction)
        {
            if (executing)
            {
                throw new Java.Lang.IllegalStateException("FragmentManager is already executing transactions");
            }
            Execute(transaction);
        }

        internal void DispatchHostState(Activity.LifeState state)
        {
            hostState = state switch
            {
                Activity.LifeState.Created => hostState >= Fragment.ViewCreated ? Fragment.ViewCreated : Fragment.Created,
                Activity.LifeState.Started => Fragment.Started,
                Activity.LifeState.Resumed => Fragment.Resumed,
                _ => Fragment.Initializing
            };
            ExecutePendingTransactions();
            foreach (var fragment in added.ToList())
            {
                MoveToState(fragment, hostState);
            }
        }

        private void Execute(FragmentTransaction transaction)
        {
            executing = true;
            try
            {
                foreach (var op in transaction.Ops)
                {
                    switch (op.Kind)
                    {
                        case FragmentTransaction.OpKind.Add:
                            AddFragment(op.Fragment, op.ContainerId, op.Tag);
                            break;
                        case FragmentTransaction.OpKind.Remove:
                            op.ContainerId = op.Fragment.ContainerId;
                            op.Tag = op.Fragment.Tag;
                            RemoveFragment(op.Fragment);
                            break;
                        case FragmentTransaction.OpKind.Replace:
                            op.Replaced = added.Where(f => f.ContainerId == op.ContainerId && f != op.Fragment).ToList();
                            foreach (var replaced in op.Replaced)
                            {
                                RemoveFragment(replaced);
                            }
                            AddFragment(op.Fragment, op.ContainerId, op.Tag);
                            break;
                    }
                }
                if (transaction.AddToBackStackRequested)
                {
                    backStack.Add(transaction);
                }
            }
            finally
            {
                executing = false;
            }
        }

        private void AddFragment(Fragment fragment, int containerId, string tag)
        {
            if (added.Contains(fragment))
            {
                throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
            }
            // The library makes this check inside FragmentTransaction.Add, together with one that
            // forbids changing the container id, so it throws at the Add call. Here it throws only
            // when the transaction runs, and a changed container id is accepted.
            if (tag != null && fragment.Tag != null && fragment.Tag != tag && fragment.Manager == this)
            {
                throw new Java.Lang.IllegalStateException("Can't change tag of fragment " + fragment + ": was " + fragment.Tag + " now " + tag);
            }
            fragment.Tag = tag ?? fragment.Tag;
            fragment.ContainerId = containerId;
            fragment.IsRemoving = false;
            fragment.Manager = this;
            added.Add(fragment);
            MoveToState(fragment, hostState);
        }

        private void RemoveFragment(Fragment fragment)
        {
            if (!added.Remove(fragment))
            {
                return;
            }
            fragment.IsRemoving = true;
            MoveToState(fragment, Fragment.Initializing);
        }

        private void MoveToState(Fragment fragment, int target)
        {
            while (fragment.State < target)
            {
                switch (fragment.State)
                {
                    case Fragment.Initializing:
                        fragment.Host = host;
                        fragment.Manager = this;
                        fragment.OnAttach(host);
                        // The saved state is always null here. The library passes the fragment's
                        // saved Bundle when the fragment is recreated after a configuration change
                        // or process death.
                        fragment.OnCreate(null);
                        fragment.State = Fragment.Created;
                        break;
                    case Fragment.Created:
                        CreateView(fragment);
                        fragment.State = Fragment.ViewCreated;
                        break;
                    case Fragment.ViewCreated:
                        fragment.OnStart();
                        fragment.State = Fragment.Started;
                        break;
                    case Fragment.Started:
                        fragment.OnResume();
                        fragment.State = Fragment.Resumed;
                        break;
                }
            }
            while (fragment.State > target)
            {
                switch (fragment.State)
                {
                    case Fragment.Resumed:
                        fragment.OnPause();
                        fragment.State = Fragment.Started;
                        break;
                    case Fragment.Started:
                        fragment.OnStop();
                        fragment.State = Fragment.ViewCreated;
                        break;
                    case Fragment.ViewCreated:
                        fragment.OnDestroyView();
                        fragment.AfterDestroyView();
                        (fragment.View?.Parent as ViewGroup)?.RemoveView(fragment.View);
                        fragment.View = null;
                        fragment.State = Fragment.Created;
                        break;
                    case Fragment.Created:
                        fragment.OnDestroy();
                        fragment.OnDetach();
                        fragment.Host = null;
                        fragment.State = Fragment.Initializing;
                        break;
                }
            }
        }

        private void CreateView(Fragment fragment)
        {
            ViewGroup container = null;
            if (fragment.ContainerId != 0)
            {
                container = host.FindViewById(fragment.ContainerId) as ViewGroup
                    ?? throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + fragment.ContainerId.ToString("x")
                        + " (" + (ResourceTable.NameOf(fragment.ContainerId) ?? "unknown") + ") for fragment " + fragment);
            }
            fragment.BeforeCreateView();
            var view = fragment.OnCreateView(LayoutInflater.From(host), container, null);
            fragment.View = view;
            if (view != null)
            {
                if (container != null && view.Parent == null)
                {
                    container.AddView(view);
                }
                fragment.OnViewCreated(view, null);
            }
            fragment.OnActivityCreated(null);
            fragment.AfterActivityCreated();
        }
    }

    public partial class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private bool committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        internal List<Op> Ops { get; } = new List<Op>();

        internal bool AddToBackStackRequested { get; private set; }

        public string BackStackName { get; private set; }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            return Add(0, fragment, tag);
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            return Add(containerViewId, fragment, null);
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            Ops.Add(new Op(OpKind.Add, fragment, containerViewId, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            Ops.Add(new Op(OpKind.Remove, fragment, 0, null));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            AddToBackStackRequested = true;
            BackStackName = name;
            return this;
        }

        /// <summary>
        /// Runs on the UI thread after the current message; the back stack index, or -1.
        /// </summary>
        public int Commit()
        {
            // No check is made for saved instance state. The library throws IllegalStateException
            // when Commit follows the activity's OnSaveInstanceState, and CommitAllowingStateLoss
            // differs only in skipping that check, so the two behave alike here.
            CheckNotCommitted();
            return manager.Enqueue(this);
        }

        public int CommitAllowingStateLoss()
        {
            return Commit();
        }

        public void CommitNow()
        {
            CheckNotCommitted();
            if (AddToBackStackRequested)
            {
                throw new Java.Lang.IllegalStateException("This transaction is already being added to the back stack");
            }
            manager.ExecuteNow(this);
        }

        public void CommitNowAllowingStateLoss()
        {
            CommitNow();
        }

        private void CheckNotCommitted()
        {
            if (committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            committed = true;
        }

        internal enum OpKind
        {
            Add,
            Remove,
            Replace
        }

        internal sealed class Op
        {
            public Op(OpKind kind, Fragment fragment, int containerId, string tag)
            {
                Kind = kind;
                Fragment = fragment;
                ContainerId = containerId;
                Tag = tag;
            }

            public OpKind Kind { get; }

            public Fragment Fragment { get; }

            public int ContainerId { get; set; }

            public string Tag { get; set; }

            public List<Fragment> Replaced { get; set; } = new List<Fragment>();
        }
    }
}
