/*
 * The tablet form of the editor: inherits all of EditorView's behavior and differs only in its
 * landscape orientation and in being chosen on tablets.
 */
using Android.App;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [TabletView]
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme.NoActionBar", NoHistory = false, AlwaysRetainTaskState = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape)]
    public class LandscapeEditorView : EditorView
    {
    }
}
