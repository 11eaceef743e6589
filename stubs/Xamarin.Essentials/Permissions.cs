// Stand-in for Xamarin.Essentials (Permissions): every prompt is answered Granted unless
// GRADSKOOKO_DENY names the permission class. Only the members GradskoOko calls.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();

        /// <summary>
        /// True when GRADSKOOKO_DENY (comma-separated class names, any case) names the permission.
        /// </summary>
        internal static bool IsRefused(string permissionName)
            => (Environment.GetEnvironmentVariable("GRADSKOOKO_DENY") ?? "")
                .Split(',')
                .Any(name => string.Equals(name.Trim(), permissionName, StringComparison.OrdinalIgnoreCase));

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();
        }

        public class BasePlatformPermission : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(Status());

            /// <summary>
            /// The user refuses the prompt exactly when the status check reads Denied.
            /// </summary>
            public override Task<PermissionStatus> RequestAsync() => Task.FromResult(Status());

            private PermissionStatus Status() => IsRefused(GetType().Name) ? PermissionStatus.Denied : PermissionStatus.Granted;
        }

        public class Camera : BasePlatformPermission
        {
        }

        public class Photos : BasePlatformPermission
        {
        }

        public class StorageRead : BasePlatformPermission
        {
        }

        public class StorageWrite : BasePlatformPermission
        {
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
        }
    }
}
