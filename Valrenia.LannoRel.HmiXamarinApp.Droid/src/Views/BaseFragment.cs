/*
 * Serves as the base for MvvmCross view-model fragments and keeps each instance across
 * configuration changes through RetainInstance.
 */
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
	public class BaseFragment<T> : MvxFragment<T> where T : class, IMvxViewModel
    {
		protected BaseFragment()
        {
            RetainInstance = true;
		}
	}
}
