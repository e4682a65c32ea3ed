/*
 * An MvvmCross view presenter that adds ReorderToFront to activity intents for certain view
 * models, so an existing activity instance is brought forward instead of another one being
 * stacked.
 */
using Android.Content;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Reflection;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Utils
{
	public class CustomPresenter : MvxAndroidViewPresenter
	{
		public CustomPresenter(IEnumerable<Assembly> AndroidViewAssemblies) : base(AndroidViewAssemblies)
		{
		}

		protected override Intent CreateIntentForRequest(MvxViewModelRequest request)
		{
			var fullName = request.ViewModelType.FullName;
			var localIntent = base.CreateIntentForRequest(request);
			// Substring match on the view model's full type name, so EditorViewModel matches
			// EditorView; SetFlags replaces any flags the base intent carried.
			if (fullName.Contains("WizardView") ||
				fullName.Contains("MainView") ||
				fullName.Contains("EditorView"))
			{
				localIntent.SetFlags(ActivityFlags.ReorderToFront);
			}

			return localIntent;
		}
	}
}
