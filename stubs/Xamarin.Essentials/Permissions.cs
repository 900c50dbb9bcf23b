// Stands in for Xamarin.Essentials.Permissions and PermissionStatus: granted unless the phone's user denies them.
using System.Collections.Generic;
using System.Linq;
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
        private static readonly HashSet<string> DeniedNames = new HashSet<string>();
        private static readonly HashSet<string> RequestedNames = new HashSet<string>();

        /// <summary>
        /// The phone's user denies (or grants again) a permission, named by its class (LocationWhenInUse,
        /// StorageRead, Camera, ...) or, on Android, by one of its android.permission names.
        /// </summary>
        public static void Deny(string name, bool denied = true)
        {
            lock (DeniedNames)
            {
                if (denied)
                    DeniedNames.Add(name);
                else
                    DeniedNames.Remove(name);
            }
        }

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

            private IEnumerable<string> Names
            {
                get
                {
                    var names = new List<string> { GetType().Name };
#if NET
                    names.AddRange(RequiredPermissions.Select(permission => permission.androidPermission));
#endif
                    return names;
                }
            }

            private bool IsDenied
            {
                get
                {
                    lock (DeniedNames)
                        return Names.Any(DeniedNames.Contains);
                }
            }

            public override Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(IsDenied ? PermissionStatus.Denied : PermissionStatus.Granted);

            public override Task<PermissionStatus> RequestAsync()
            {
                lock (DeniedNames)
                    RequestedNames.Add(GetType().Name);
                return CheckStatusAsync();
            }

            // Android asks for a rationale once the user has turned down a request for the permission.
            public override bool ShouldShowRationale()
            {
                lock (DeniedNames)
                    return RequestedNames.Contains(GetType().Name) && IsDenied;
            }
        }

        public class Camera : BasePlatformPermission
        {
#if NET
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[] { ("android.permission.CAMERA", true) };
#endif
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
#if NET
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[] { ("android.permission.ACCESS_COARSE_LOCATION", true), ("android.permission.ACCESS_FINE_LOCATION", true) };
#endif
        }

        public class StorageRead : BasePlatformPermission
        {
#if NET
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[] { ("android.permission.READ_EXTERNAL_STORAGE", true) };
#endif
        }
    }
}
