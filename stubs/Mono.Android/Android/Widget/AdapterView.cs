// Stands in for Android.Widget.AdapterView, AbsSpinner, Spinner, the adapter interfaces and BaseAdapter of Mono.Android: a spinner shows its selected item's view and reports selections.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidHost.Ui;

namespace Android.Widget
{
    public partial interface IAdapter
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public partial interface IListAdapter : IAdapter
    {
    }

    public partial interface ISpinnerAdapter : IAdapter
    {
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        protected BaseAdapter()
        {
        }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual void RegisterDataSetObserver(DataSetObserver observer)
        {
            // The same observer can be registered twice here, and unregistering one that was never
            // registered does nothing; Android's DataSetObservable throws IllegalStateException in
            // both cases.
            observers.Add(observer);
        }

        public virtual void UnregisterDataSetObserver(DataSetObserver observer)
        {
            observers.Remove(observer);
        }

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in observers.ToArray())
            {
                observer.OnChanged();
            }
        }
    }

    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public virtual int SelectedItemPosition { get; protected set; } = InvalidPosition;

        public abstract int Count { get; }

        internal abstract IAdapter RawAdapter { get; }

        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 ? GetItemAtPosition(SelectedItemPosition) : null;

        public abstract void SetSelection(int position);

        public Java.Lang.Object GetItemAtPosition(int position)
        {
            var adapter = RawAdapter;
            // A position at or past Count gives null in this stub, where Android hands any
            // non-negative position to the adapter's GetItem.
            return adapter == null || position < 0 || position >= adapter.Count ? null : adapter.GetItem(position);
        }

        protected void RaiseItemSelected(View view, int position, long id)
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
        }

        public partial class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public abstract partial class AdapterView<T> : AdapterView
        where T : class, IAdapter
    {
        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public abstract T Adapter { get; set; }

        internal override IAdapter RawAdapter => Adapter;
    }

    /// <summary>
    /// Shows the selected item's view as its only child. After a change of adapter, data or selection it lays
    /// out on the UI thread: with items and no selection the first is selected, and a changed selection raises
    /// ItemSelected, as Android does.
    /// </summary>
    public abstract partial class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        private ISpinnerAdapter adapter;
        private readonly Observer observer;
        private int notifiedPosition = InvalidPosition;
        private bool layoutPending;

        protected AbsSpinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            observer = new Observer(this);
        }

        protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            observer = new Observer(this);
        }

        public override ISpinnerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter?.UnregisterDataSetObserver(observer);
                adapter = value;
                adapter?.RegisterDataSetObserver(observer);
                SelectedItemPosition = InvalidPosition;
                ScheduleLayout();
            }
        }

        public override int Count => adapter?.Count ?? 0;

        public override void SetSelection(int position)
        {
            SelectedItemPosition = position;
            ScheduleLayout();
        }

        private void ScheduleLayout()
        {
            if (layoutPending)
            {
                return;
            }
            layoutPending = true;
            Looper.PostToMain(Layout);
        }

        private void Layout()
        {
            layoutPending = false;
            var count = Count;
            if (SelectedItemPosition >= count)
            {
                SelectedItemPosition = count - 1;
            }
            if (SelectedItemPosition < 0 && count > 0)
            {
                SelectedItemPosition = 0;
            }
            var current = ChildCount > 0 ? GetChildAt(0) : null;
            RemoveAllViews();
            View shown = null;
            if (SelectedItemPosition >= 0)
            {
                shown = adapter.GetView(SelectedItemPosition, current, this);
                if (shown != null)
                {
                    (shown.Parent as ViewGroup)?.RemoveView(shown);
                    AddView(shown);
                }
            }
            if (SelectedItemPosition != notifiedPosition)
            {
                notifiedPosition = SelectedItemPosition;
                // When the selection becomes invalid, for example because the adapter emptied,
                // nothing is raised here, whereas Android calls the listener's onNothingSelected.
                if (SelectedItemPosition >= 0)
                {
                    RaiseItemSelected(shown, SelectedItemPosition, adapter.GetItemId(SelectedItemPosition));
                }
            }
        }

        private sealed class Observer : DataSetObserver
        {
            private readonly AbsSpinner spinner;

            public Observer(AbsSpinner spinner)
            {
                this.spinner = spinner;
            }

            public override void OnChanged()
            {
                spinner.ScheduleLayout();
            }
        }
    }

    public partial class Spinner : AbsSpinner
    {
        public Spinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Clickable = true;
        }

        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Clickable = true;
        }
    }
}
