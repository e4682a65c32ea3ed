using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers.Permissions.Interfaces;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Helpers.Permissions
{
    /// <summary>
    /// The camera permission; when it stays denied the user is offered the app's settings.
    /// </summary>
    public class Camera : Xamarin.Essentials.Permissions.Camera, IDeniedPermission
    {
    }
}
