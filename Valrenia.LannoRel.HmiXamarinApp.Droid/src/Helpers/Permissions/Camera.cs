/*
 * Reuses the shared camera permission and adds the Android rationale dialog from
 * IRationalePermission.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers.Permissions;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions.Interfaces;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions
{
    public sealed class Camera : Core.Helpers.Permissions.Camera, IRationalePermission
    {
    }
}
