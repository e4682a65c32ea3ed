using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// The runtime permissions that the app's features need. Each call answers whether the
    /// permission is granted; where askUser is given and false, the user is not asked.
    /// </summary>
    public interface IPermissionsService
    {
        Task<bool> IsStorageAccessible();

        Task<bool> IsLocationAccessible(bool askUser);

        Task<bool> IsBluetoothAllowed(bool askUser);

        Task<bool> IsCameraAccessible();

        Task<bool> IsPhotosAndCameraAccessible();
    }
}
