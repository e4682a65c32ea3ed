// Stands in for MvvmCross.Platforms.Android.Views.ViewPager.MvxViewPagerFragmentInfo of MvvmCross: one page of a view pager (title, tag, fragment type, view model request).
using System;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views.ViewPager
{
    public class MvxViewPagerFragmentInfo
    {
        public MvxViewPagerFragmentInfo(string title, string tag, Type fragmentType, MvxViewModelRequest request)
        {
            Title = title;
            Tag = tag;
            FragmentType = fragmentType;
            Request = request;
        }

        /// <summary>The page title (a TabLayout's tab text).</summary>
        public string Title { get; }

        public string Tag { get; }

        public Type FragmentType { get; }

        /// <summary>The request the page's view model is loaded from.</summary>
        public MvxViewModelRequest Request { get; }
    }
}
