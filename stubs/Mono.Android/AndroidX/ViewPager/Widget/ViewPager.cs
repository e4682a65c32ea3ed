// Stands in for AndroidX.ViewPager.Widget.ViewPager and PagerAdapter of Xamarin.AndroidX.ViewPager: pages made by an adapter, the current one shown, its neighbours within the offscreen limit kept.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidHost.Ui;

namespace AndroidX.ViewPager.Widget
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        protected PagerAdapter()
        {
        }

        public abstract int Count { get; }

        internal event Action Changed;

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // The real PagerAdapter reports this with Java's UnsupportedOperationException and the
            // same message; this stub throws .NET's NotSupportedException instead.
            throw new NotSupportedException("Required method instantiateItem was not overridden");
        }

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            throw new NotSupportedException("Required method destroyItem was not overridden");
        }

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        /// <summary>
        /// PositionNone makes the pager destroy and make the page again on NotifyDataSetChanged.
        /// </summary>
        public virtual int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionUnchanged;
        }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return null;
        }

        public string GetPageTitle(int position)
        {
            return GetPageTitleFormatted(position)?.ToString();
        }

        public virtual void NotifyDataSetChanged()
        {
            Changed?.Invoke();
        }
    }

    /// <summary>
    /// Shows the page of the current item (its view is the child the adapter says belongs to it). Setting the
    /// adapter makes the pages on the UI thread; SetCurrentItem raises PageSelected at once when the item changes.
    /// </summary>
    public partial class ViewPager : ViewGroup
    {
        private readonly List<(int Position, Java.Lang.Object Item)> items = new List<(int, Java.Lang.Object)>();
        private PagerAdapter adapter;
        private int currentItem;
        private int offscreenPageLimit = 1;
        private bool populatePending;

        public ViewPager(Context context)
            : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        /// <summary>
        /// TabLayout.SetupWithViewPager's link.
        /// </summary>
        internal event Action<int> PageSelectedForTabs;

        internal event Action AdapterChangedForTabs;

        public PagerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                if (adapter != null)
                {
                    adapter.Changed -= OnDataSetChanged;
                    adapter.StartUpdate(this);
                    foreach (var item in items)
                    {
                        adapter.DestroyItem(this, item.Position, item.Item);
                    }
                    adapter.FinishUpdate(this);
                    items.Clear();
                }
                adapter = value;
                currentItem = 0;
                if (adapter != null)
                {
                    adapter.Changed += OnDataSetChanged;
                    SchedulePopulate();
                }
                AdapterChangedForTabs?.Invoke();
            }
        }

        public int CurrentItem
        {
            get { return currentItem; }
            set { SetCurrentItem(value, true); }
        }

        public int OffscreenPageLimit
        {
            get { return offscreenPageLimit; }
            set
            {
                offscreenPageLimit = Math.Max(1, value);
                SchedulePopulate();
            }
        }

        /// <summary>
        /// The smoothScroll argument is ignored here. The page changes at once with no scroll
        /// animation, unlike the real ViewPager, which animates when it is true.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count <= 0)
            {
                return;
            }
            item = Math.Max(0, Math.Min(adapter.Count - 1, item));
            if (item == currentItem && items.Count > 0)
            {
                return;
            }
            var changed = item != currentItem;
            currentItem = item;
            if (changed)
            {
                PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
                PageSelectedForTabs?.Invoke(item);
            }
            SchedulePopulate();
        }

        /// <summary>
        /// The view of the current page.
        /// </summary>
        internal override IEnumerable<View> DisplayedChildren
        {
            get
            {
                var current = items.FirstOrDefault(i => i.Position == currentItem).Item;
                if (current == null)
                {
                    return Enumerable.Empty<View>();
                }
                var shown = Enumerable.Range(0, ChildCount).Select(GetChildAt).FirstOrDefault(c => adapter.IsViewFromObject(c, current));
                return shown == null ? Enumerable.Empty<View>() : new[] { shown };
            }
        }

        private void OnDataSetChanged()
        {
            if (adapter == null)
            {
                return;
            }
            // Only pages whose adapter answers PositionNone, or that now lie past the end, are
            // dropped. The real ViewPager also moves a kept page to a new index returned by
            // GetItemPosition (and follows it with the current item). Here any other answer is
            // treated like PositionUnchanged, so the page keeps its old position.
            var stale = items.Where(i => adapter.GetItemPosition(i.Item) == PagerAdapter.PositionNone || i.Position >= adapter.Count).ToList();
            if (stale.Count > 0)
            {
                adapter.StartUpdate(this);
                foreach (var item in stale)
                {
                    adapter.DestroyItem(this, item.Position, item.Item);
                    items.Remove(item);
                }
                adapter.FinishUpdate(this);
            }
            AdapterChangedForTabs?.Invoke();
            SchedulePopulate();
        }

        private void SchedulePopulate()
        {
            if (populatePending)
            {
                return;
            }
            populatePending = true;
            Looper.PostToMain(() =>
            {
                populatePending = false;
                Populate();
            });
        }

        private void Populate()
        {
            if (adapter == null)
            {
                return;
            }
            // The real ViewPager throws IllegalStateException when the adapter's count changed
            // without NotifyDataSetChanged; this stub just uses the new count.
            var count = adapter.Count;
            if (currentItem >= count)
            {
                currentItem = Math.Max(0, count - 1);
            }
            var first = Math.Max(0, currentItem - offscreenPageLimit);
            var last = Math.Min(count - 1, currentItem + offscreenPageLimit);
            adapter.StartUpdate(this);
            foreach (var item in items.Where(i => i.Position < first || i.Position > last).ToList())
            {
                adapter.DestroyItem(this, item.Position, item.Item);
                items.Remove(item);
            }
            for (int position = first; position <= last; position++)
            {
                if (items.All(i => i.Position != position))
                {
                    items.Add((position, adapter.InstantiateItem(this, position)));
                }
            }
            var current = items.FirstOrDefault(i => i.Position == currentItem).Item;
            if (current != null)
            {
                adapter.SetPrimaryItem(this, currentItem, current);
            }
            adapter.FinishUpdate(this);
        }

        public partial class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}
