// Stands in for Google.Android.Material.Tabs.TabLayout of Xamarin.Google.Android.Material: a row of tabs, one selected, optionally linked to a ViewPager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Google.Android.Material.Tabs
{
    /// <summary>
    /// The first tab added is selected. Selecting another raises TabUnselected for the old one, then
    /// TabSelected; selecting the selected one raises TabReselected.
    /// </summary>
    public partial class TabLayout : FrameLayout
    {
        private readonly List<Tab> tabs = new List<Tab>();
        private Tab selected;
        private AndroidX.ViewPager.Widget.ViewPager viewPager;

        public TabLayout(Context context)
            : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public event EventHandler<TabUnselectedEventArgs> TabUnselected;

        public event EventHandler<TabReselectedEventArgs> TabReselected;

        public int TabCount => tabs.Count;

        internal IReadOnlyList<Tab> Tabs => tabs.ToList();

        /// <summary>
        /// A TabItem of the layout becomes a tab; other children are views as usual.
        /// </summary>
        public override void AddView(global::Android.Views.View child, int index, LayoutParams @params)
        {
            if (child is TabItem item)
            {
                AddTab(NewTab().SetText(item.Text));
                return;
            }
            // The real TabLayout accepts only TabItem children and throws IllegalArgumentException
            // for any other view; this stub adds such views as ordinary FrameLayout children. The
            // real class is also a HorizontalScrollView, not a FrameLayout.
            base.AddView(child, index, @params);
        }

        public Tab NewTab()
        {
            return new Tab(this);
        }

        public void AddTab(Tab tab)
        {
            AddTab(tab, tabs.Count == 0);
        }

        public void AddTab(Tab tab, bool setSelected)
        {
            AddTab(tab, tabs.Count, setSelected);
        }

        public void AddTab(Tab tab, int position, bool setSelected)
        {
            if (tab.Parent != this)
            {
                throw new Java.Lang.IllegalArgumentException("Tab belongs to a different TabLayout.");
            }
            tabs.Insert(position, tab);
            if (setSelected)
            {
                tab.Select();
            }
        }

        public void RemoveAllTabs()
        {
            // The real TabLayout resets each removed tab and clears its parent, so Select on it
            // throws. Here removed tabs keep Parent, report Position -1, and Select still reaches
            // SelectTab, making a tab outside the list the selected one.
            tabs.Clear();
            selected = null;
        }

        public Tab GetTabAt(int index)
        {
            return index >= 0 && index < tabs.Count ? tabs[index] : null;
        }

        public void SelectTab(Tab tab)
        {
            var current = selected;
            if (current == tab)
            {
                if (current != null)
                {
                    TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
                }
                return;
            }
            if (current != null)
            {
                TabUnselected?.Invoke(this, new TabUnselectedEventArgs(current));
            }
            selected = tab;
            if (tab != null)
            {
                if (viewPager != null && tab.Position >= 0)
                {
                    viewPager.SetCurrentItem(tab.Position, true);
                }
                TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            }
        }

        /// <summary>
        /// One tab per page, titled by the adapter; the pager's page and the selected tab follow each other.
        /// </summary>
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager pager)
        {
            if (viewPager != null)
            {
                viewPager.PageSelectedForTabs -= OnPageSelected;
                viewPager.AdapterChangedForTabs -= PopulateFromPager;
            }
            viewPager = pager;
            if (pager != null)
            {
                pager.PageSelectedForTabs += OnPageSelected;
                pager.AdapterChangedForTabs += PopulateFromPager;
                PopulateFromPager();
            }
        }

        private void OnPageSelected(int position)
        {
            var tab = GetTabAt(position);
            if (tab != null && tab != selected)
            {
                SelectTab(tab);
            }
        }

        private void PopulateFromPager()
        {
            RemoveAllTabs();
            var adapter = viewPager?.Adapter;
            if (adapter == null)
            {
                return;
            }
            for (int i = 0; i < adapter.Count; i++)
            {
                AddTab(NewTab().SetText(adapter.GetPageTitle(i)), false);
            }
            var current = viewPager.CurrentItem;
            if (current < TabCount)
            {
                SelectTab(GetTabAt(current));
            }
        }

        public partial class Tab : Java.Lang.Object
        {
            internal Tab(TabLayout parent)
            {
                Parent = parent;
            }

            public string Text { get; private set; }

            public Java.Lang.Object Tag { get; private set; }

            /// <summary>
            /// The index in its TabLayout; -1 before it is added.
            /// </summary>
            public int Position => Parent?.tabs.IndexOf(this) ?? -1;

            public bool IsSelected => Parent?.selected == this;

            internal TabLayout Parent { get; }

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public Tab SetTag(Java.Lang.Object tag)
            {
                Tag = tag;
                return this;
            }

            public void Select()
            {
                if (Parent == null)
                {
                    throw new Java.Lang.IllegalArgumentException("Tab not attached to a TabLayout");
                }
                Parent.SelectTab(this);
            }
        }

        public partial class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; }
        }

        public partial class TabUnselectedEventArgs : EventArgs
        {
            public TabUnselectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; }
        }

        public partial class TabReselectedEventArgs : EventArgs
        {
            public TabReselectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; }
        }
    }
}
