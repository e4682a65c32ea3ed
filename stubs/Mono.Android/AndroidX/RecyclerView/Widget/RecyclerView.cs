// Stands in for AndroidX.RecyclerView.Widget.RecyclerView of Xamarin.AndroidX.RecyclerView: a list whose adapter's item views are all its children, laid out again on the UI thread after every change.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidHost.Ui;

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>
    /// A layout pass (posted after the adapter, its data or the layout manager changed) recycles the item views
    /// (Adapter.OnViewRecycled, ChildViewRemoved) and asks the layout manager to lay out: it binds a holder for
    /// every position (reusing recycled ones of the same view type, else OnCreateViewHolder), adds its ItemView
    /// as a child (ChildViewAdded) and asks each ItemDecoration for its offsets. Without a layout manager
    /// nothing is shown, as on Android. app:layoutManager (LinearLayoutManager, GridLayoutManager with
    /// app:spanCount) in the layout sets one.
    /// </summary>
    public partial class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;

        private readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        private readonly Dictionary<int, Stack<ViewHolder>> pool = new Dictionary<int, Stack<ViewHolder>>();
        private readonly List<ViewHolder> attached = new List<ViewHolder>();
        private readonly Recycler recycler;
        private Adapter adapter;
        private LayoutManager layoutManager;
        private bool layoutPending;

        public RecyclerView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            recycler = new Recycler(this);
            var manager = attrs?.GetAttributeValue(Android.Views.LayoutInflater.AppNamespace, "layoutManager");
            if (manager != null)
            {
                var name = manager.Substring(manager.LastIndexOf('.') + 1);
                var vertical = attrs.GetAttributeValue(Android.Views.LayoutInflater.AndroidNamespace, "orientation") != "horizontal";
                var orientation = vertical ? LinearLayoutManager.Vertical : LinearLayoutManager.Horizontal;
                // Only the last dot-separated part of the name is matched, and only against these
                // two managers. The library loads any LayoutManager class named there and also
                // reads app:reverseLayout and app:stackFromEnd, while here reverse is always
                // false.
                if (name == "GridLayoutManager")
                {
                    SetLayoutManager(new GridLayoutManager(context, attrs.GetAttributeIntValue(Android.Views.LayoutInflater.AppNamespace, "spanCount", 1), orientation, false));
                }
                else if (name == "LinearLayoutManager")
                {
                    SetLayoutManager(new LinearLayoutManager(context, orientation, false));
                }
                else
                {
                    throw new Java.Lang.IllegalStateException("Unable to find layout manager " + manager);
                }
            }
        }

        public virtual void SetAdapter(Adapter newAdapter)
        {
            if (adapter != null)
            {
                adapter.Changed -= ScheduleLayout;
                RecycleAll();
                pool.Clear();
            }
            adapter = newAdapter;
            if (adapter != null)
            {
                adapter.Changed += ScheduleLayout;
            }
            ScheduleLayout();
        }

        public virtual LayoutManager GetLayoutManager()
        {
            return layoutManager;
        }

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            if (layoutManager != null)
            {
                RecycleAll();
                layoutManager.RecyclerView = null;
            }
            if (layout?.RecyclerView != null && layout.RecyclerView != this)
            {
                throw new Java.Lang.IllegalArgumentException("LayoutManager " + layout + " is already attached to a RecyclerView");
            }
            layoutManager = layout;
            if (layout != null)
            {
                layout.RecyclerView = this;
            }
            ScheduleLayout();
        }

        public void AddItemDecoration(ItemDecoration decor)
        {
            decorations.Add(decor);
            ScheduleLayout();
        }

        public void RemoveItemDecoration(ItemDecoration decor)
        {
            if (decorations.Remove(decor))
            {
                ScheduleLayout();
            }
        }

        /// <summary>
        /// The adapter position of an item view; NoPosition for any other view.
        /// </summary>
        public int GetChildAdapterPosition(View child)
        {
            return attached.FirstOrDefault(h => h.ItemView == child)?.Position ?? NoPosition;
        }

        private void ScheduleLayout()
        {
            if (layoutPending)
            {
                return;
            }
            layoutPending = true;
            Looper.PostToMain(() =>
            {
                layoutPending = false;
                LayoutPass();
            });
        }

        private void LayoutPass()
        {
            RecycleAll();
            if (adapter == null || layoutManager == null)
            {
                // The library logs both a missing adapter and a missing layout manager as errors.
                // This stub says nothing about a missing adapter and only warns about a missing
                // layout manager.
                if (adapter != null)
                {
                    Log.Warn("RecyclerView", "No layout manager attached; skipping layout");
                }
                return;
            }
            layoutManager.OnLayoutChildren(recycler, new State(adapter.ItemCount));
        }

        private void RecycleAll()
        {
            foreach (var holder in attached.ToList())
            {
                attached.Remove(holder);
                RemoveView(holder.ItemView);
                adapter?.OnViewRecycled(holder);
                holder.Position = NoPosition;
                if (!pool.TryGetValue(holder.ItemViewType, out var stack))
                {
                    stack = new Stack<ViewHolder>();
                    pool[holder.ItemViewType] = stack;
                }
                stack.Push(holder);
            }
        }

        /// <summary>
        /// Binds and adds the item view of one position, with the layout manager's parameters.
        /// </summary>
        internal void AddItem(int position, LayoutParams layoutParams, State state)
        {
            var viewType = adapter.GetItemViewType(position);
            ViewHolder holder;
            if (!pool.TryGetValue(viewType, out var stack) || !stack.TryPop(out holder))
            {
                holder = adapter.OnCreateViewHolder(this, viewType)
                    ?? throw new Java.Lang.IllegalStateException("OnCreateViewHolder returned null");
                holder.ItemViewType = viewType;
            }
            holder.Position = position;
            adapter.OnBindViewHolder(holder, position);
            (holder.ItemView.Parent as ViewGroup)?.RemoveView(holder.ItemView);
            attached.Add(holder);
            AddView(holder.ItemView, layoutParams);
            foreach (var decoration in decorations.ToList())
            {
                // The offsets written to this Rect are thrown away, so decorations never change
                // the layout. The library insets each item view by them.
                decoration.GetItemOffsets(new Rect(), holder.ItemView, this, state);
            }
        }

        internal override IEnumerable<View> DisplayedChildren => attached.OrderBy(h => h.Position).Select(h => h.ItemView).ToList();

        public abstract partial class Adapter : Java.Lang.Object
        {
            protected Adapter()
            {
            }

            public abstract int ItemCount { get; }

            internal event Action Changed;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            public void NotifyDataSetChanged()
            {
                Changed?.Invoke();
            }
        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            public View ItemView { get; }

            public int ItemViewType { get; internal set; }

            internal int Position { get; set; } = NoPosition;
        }

        public abstract partial class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
                outRect.Set(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Lays out the children; a layout manager of the app may wrap OnLayoutChildren.
        /// </summary>
        public abstract partial class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }

            public virtual void OnLayoutChildren(Recycler recycler, State state)
            {
                Log.Error("RecyclerView", "You must override onLayoutChildren(Recycler recycler, State state) ");
            }

            /// <summary>
            /// Adds every item, one after the other.
            /// </summary>
            internal void Fill(State state)
            {
                // Every position is bound and added, however many there are. The library binds
                // only the items that fill the visible area and reuses views as it scrolls.
                for (int position = 0; position < state.ItemCount; position++)
                {
                    RecyclerView.AddItem(position, ItemLayoutParams(position), state);
                }
            }

            internal virtual LayoutParams ItemLayoutParams(int position)
            {
                return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            }
        }

        public partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }
        }

        public sealed partial class Recycler : Java.Lang.Object
        {
            internal Recycler(RecyclerView recyclerView)
            {
                RecyclerView = recyclerView;
            }

            internal RecyclerView RecyclerView { get; }
        }

        public partial class State : Java.Lang.Object
        {
            internal State(int itemCount)
            {
                ItemCount = itemCount;
            }

            public int ItemCount { get; }
        }
    }

    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
            : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            // Orientation and ReverseLayout are stored but not applied, so items always show in
            // adapter order. The library reverses that order when ReverseLayout is true.
            Fill(state);
        }
    }

    public partial class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount)
            : this(context, spanCount, Vertical, false)
        {
        }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout)
            : base(context, orientation, reverseLayout)
        {
            // The library throws IllegalArgumentException for a span count below 1. This stub
            // accepts it and treats it as 1 in ItemLayoutParams.
            SpanCount = spanCount;
        }

        public int SpanCount { get; set; }

        /// <summary>
        /// Each item takes one span, row after row.
        /// </summary>
        internal override RecyclerView.LayoutParams ItemLayoutParams(int position)
        {
            return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            {
                SpanIndex = position % Math.Max(1, SpanCount),
                SpanSize = 1
            };
        }

        public partial class LayoutParams : RecyclerView.LayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public int SpanIndex { get; internal set; } = -1;

            public int SpanSize { get; internal set; }
        }
    }
}
