// Stands in for MvvmCross.Platforms.Android.Views.ViewPager.MvxCachingFragmentStatePagerAdapter of MvvmCross: view pager pages made from fragment infos, each with its view model.
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidX.Fragment.App;
using MvvmCross.Exceptions;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views.ViewPager
{
    /// <summary>
    /// A page's fragment is made from its info's FragmentType when the pager first shows it; its
    /// view model is loaded from the info's Request (parameters reach the view model's Init) and
    /// kept by the page's tag, so a page made again (after the pager dropped it) shows the same view
    /// model. Titles come from the infos.
    /// </summary>
    public class MvxCachingFragmentStatePagerAdapter : FragmentStatePagerAdapter
    {
        private readonly Dictionary<string, IMvxViewModel> _viewModels = new Dictionary<string, IMvxViewModel>();

        public MvxCachingFragmentStatePagerAdapter(Context context, FragmentManager fragmentManager, List<MvxViewPagerFragmentInfo> fragmentsInfo)
            : base(fragmentManager)
        {
            Context = context;
            FragmentsInfo = fragmentsInfo ?? new List<MvxViewPagerFragmentInfo>();
        }

        protected Context Context { get; }

        public List<MvxViewPagerFragmentInfo> FragmentsInfo { get; }

        public override int Count => FragmentsInfo.Count;

        public override Fragment GetItem(int position)
        {
            var info = FragmentsInfo[position];
            if (Activator.CreateInstance(info.FragmentType) is not Fragment fragment)
            {
                throw new MvxException($"{info.FragmentType.FullName} (page {position}) is not a fragment");
            }

            if (fragment is IMvxView view && info.Request != null)
            {
                var key = info.Tag ?? position.ToString();
                if (!_viewModels.TryGetValue(key, out var viewModel))
                {
                    viewModel = MvxViewModelHandoff.Load(info.Request);
                    _viewModels[key] = viewModel;
                }

                view.ViewModel = viewModel;
            }

            return fragment;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(FragmentsInfo[position].Title ?? string.Empty);
        }
    }
}
