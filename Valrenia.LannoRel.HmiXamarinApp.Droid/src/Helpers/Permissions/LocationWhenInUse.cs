/*
 * Reuses the shared location-when-in-use permission and adds the Android rationale dialog.
 */
using Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions.Interfaces;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions
{
    public sealed class LocationWhenInUse : Core.Helpers.Permissions.LocationWhenInUse, IRationalePermission
    {
    }
}
