// Stands in for Xamarin.Essentials.Permissions and PermissionStatus: the phone's user grants every permission.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().ShouldShowRationale();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();

            public abstract bool ShouldShowRationale();
        }

        public class BasePlatformPermission : BasePermission
        {
#if NET
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => new (string, bool)[0];
#endif

            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public override Task<PermissionStatus> RequestAsync() => CheckStatusAsync();

            // Android asks for a rationale only once the user has turned down a request.
            public override bool ShouldShowRationale() => false;
        }

        public class Camera : BasePlatformPermission
        {
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
        }

        public class StorageRead : BasePlatformPermission
        {
        }
    }
}
