// Stand-in for the Plugin.Permissions package, which is not served here: the device answers
// Granted to every permission that is checked or requested, so it never has a rationale to show.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Phone
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public class PhonePermission
    {
    }

    public static class CrossPermissions
    {
        public static DevicePermissions Current { get; } = new DevicePermissions();
    }

    public class DevicePermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            return Task.FromResult(permissions.ToDictionary(p => p, p => PermissionStatus.Granted));
        }

        /// <summary>Android shows a rationale only for a permission that was denied and may be
        /// asked again; this device never denies one.</summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }
    }
}
