using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers.Permissions.Interfaces;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Helpers.Permissions
{
    /// <summary>
    /// The location permission while the app is in use; when it stays denied the user is offered
    /// the app's settings.
    /// </summary>
    public class LocationWhenInUse : Xamarin.Essentials.Permissions.LocationWhenInUse, IDeniedPermission
    {
    }
}
