// Stands in for AndroidX.Fragment.App.FragmentStatePagerAdapter of Xamarin.AndroidX.Fragment: pager pages that are fragments, added to the manager with the pager as their container.
using System.Collections.Generic;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace AndroidX.Fragment.App
{
    public abstract partial class FragmentStatePagerAdapter : PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;

        private readonly FragmentManager fragmentManager;
        private readonly List<Fragment> fragments = new List<Fragment>();
        private FragmentTransaction currentTransaction;

        protected FragmentStatePagerAdapter(FragmentManager fm)
            : this(fm, BehaviorSetUserVisibleHint)
        {
        }

        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior)
        {
            // The behavior argument is ignored, so every page fragment follows the activity's
            // state. In the library, BEHAVIOR_RESUME_ONLY_CURRENT_FRAGMENT resumes only the
            // current page.
            fragmentManager = fm;
        }

        /// <summary>
        /// The fragment of a page, made when the page is first shown.
        /// </summary>
        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (fragments.Count > position && fragments[position] != null)
            {
                return fragments[position];
            }
            currentTransaction ??= fragmentManager.BeginTransaction();
            var fragment = GetItem(position);
            while (fragments.Count <= position)
            {
                fragments.Add(null);
            }
            fragments[position] = fragment;
            currentTransaction.Add(container.Id, fragment);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            currentTransaction ??= fragmentManager.BeginTransaction();
            if (position < fragments.Count)
            {
                // The library saves the removed fragment's state here, but this stub keeps none.
                fragments[position] = null;
            }
            currentTransaction.Remove((Fragment)@object);
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (currentTransaction != null)
            {
                var transaction = currentTransaction;
                currentTransaction = null;
                transaction.CommitNowAllowingStateLoss();
            }
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return ((Fragment)@object).View == view;
        }
    }
}
