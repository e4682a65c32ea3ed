/*
 * A tab layout built from a bindable list of strings, with the selected index and a selection
 * command exposed for binding. Setting Items rebuilds every tab, tags each with its index, and
 * selects the one at SelectedIndex. Picking a tab passes that tag to the ItemSeleced command. For
 * example, Items of three titles with SelectedIndex 1 gives tabs tagged 0, 1 and 2 with the second
 * one selected.
 */
using Android.Content;
using Android.Util;
using Google.Android.Material.Tabs;
using Java.Lang;
using MvvmCross.Commands;
using System.Collections.Generic;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Controls
{
    public class MvxTabLayout : TabLayout
    {
        private List<string> items;
        private int selectedIndex;


        public List<string> Items
        {
            get { return items; }
            set
            {
                items = value;
                GenerateTabItems(selectedIndex);
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                // GetTabAt returns null for an index outside the current tabs, so the index is
                // only stored here and applied when Items is next set.
                if (GetTabAt(selectedIndex) != null)
                {
                    GetTabAt(selectedIndex).Select();
                }


            }
        }

        public MvxCommand<int> ItemSeleced
        {
            get;
            set;
        }


        public MvxTabLayout(Context context) : base(context)
        {
        }

        public MvxTabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        private void GenerateTabItems(int? selectedIndex)
        {

            // A null list leaves the existing tabs in place.
            if (items != null)
            {
                RemoveAllTabs();
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    var tab = NewTab();
                    tab.SetText(item);
                    tab.SetTag(new Integer(i));
                    if (selectedIndex.HasValue && selectedIndex.Value == i)
                    {
                        tab.Select();
                    }
                    AddTab(tab);
                }
                // Removing before adding keeps exactly one subscription across rebuilds. On the
                // first build the handler is attached after the loop, so selections made while
                // adding tabs don't reach the command.
                TabSelected -= OnTabSelected;
                TabSelected += OnTabSelected;
            }
        }

        private void OnTabSelected(object sender, TabSelectedEventArgs e)
        {
            // The tag holds the Java Integer set during generation, converted back to int.
            ItemSeleced?.Execute((int)e.Tab.Tag);
        }
    }
}
