// Stands in for Xamarin.Essentials.Permissions (Android): runtime permissions checked and requested through the current activity.
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.PM;

namespace Xamarin.Essentials
{
    /// <summary>
    /// This stub has only Denied and Granted. Xamarin.Essentials also has Unknown, Disabled and
    /// Restricted, so a check or request here can never report those.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Granted,
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        public static bool ShouldShowRationale<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().ShouldShowRationale();
        }

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();

            public abstract bool ShouldShowRationale();
        }

        /// <summary>
        /// A permission made of Android permissions; the runtime ones are those the user grants.
        /// Granted when every runtime one is granted.
        /// </summary>
        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                Array.Empty<(string androidPermission, bool isRuntime)>();

            private string[] RuntimePermissions =>
                (RequiredPermissions ?? Array.Empty<(string androidPermission, bool isRuntime)>())
                    .Where(p => p.isRuntime)
                    .Select(p => p.androidPermission)
                    .Distinct()
                    .ToArray();

            public override Task<PermissionStatus> CheckStatusAsync()
            {
                var context = Platform.CurrentActivity ?? Platform.AppContext;
                // This stub checks only the runtime permissions against the context.
                // Xamarin.Essentials also checks that each required permission is declared in the
                // app's manifest, and throws a PermissionException when one is not; this stub
                // never throws for that.
                var granted = RuntimePermissions.All(p => context.CheckSelfPermission(p) == Permission.Granted);
                return Task.FromResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
            }

            /// <summary>
            /// Asks the current activity for the runtime permissions not yet granted and completes
            /// when the activity hands the answer to Platform.OnRequestPermissionsResult.
            /// </summary>
            public override async Task<PermissionStatus> RequestAsync()
            {
                if (await CheckStatusAsync() == PermissionStatus.Granted)
                {
                    return PermissionStatus.Granted;
                }
                var context = Platform.CurrentActivity ?? Platform.AppContext;
                var missing = RuntimePermissions.Where(p => context.CheckSelfPermission(p) != Permission.Granted).ToArray();
                var answer = new TaskCompletionSource<PermissionStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
                Platform.RequestPermissions(missing, (permissions, grantResults) =>
                {
                    var granted = grantResults.Length > 0
                        && missing.All(p =>
                        {
                            var index = Array.IndexOf(permissions, p);
                            return index >= 0 && index < grantResults.Length && grantResults[index] == Permission.Granted;
                        });
                    answer.TrySetResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
                });
                return await answer.Task;
            }

            public override bool ShouldShowRationale()
            {
                var activity = Platform.CurrentActivity;
                return activity != null && RuntimePermissions.Any(p => activity.ShouldShowRequestPermissionRationale(p));
            }
        }

        public class Camera : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new (string androidPermission, bool isRuntime)[]
                {
                    ("android.permission.CAMERA", true),
                };
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new (string androidPermission, bool isRuntime)[]
                {
                    ("android.permission.ACCESS_COARSE_LOCATION", true),
                    ("android.permission.ACCESS_FINE_LOCATION", true),
                };
        }
    }
}
