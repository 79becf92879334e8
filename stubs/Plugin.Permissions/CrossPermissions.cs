// Stand-in for the Plugin.Permissions package (the device's permission prompts): the user grants what
// is asked. A request grants and remembers; a check answers what has been granted so far.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Microphone,
        Photos,
        Storage
    }

    public enum PermissionStatus
    {
        Unknown,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        private static readonly Lazy<PermissionsImplementation> _current = new Lazy<PermissionsImplementation>(() => new PermissionsImplementation());

        public static IPermissions Current => _current.Value;
    }

    public class PermissionsImplementation : IPermissions
    {
        private readonly HashSet<Permission> _granted = new HashSet<Permission>();

        /// <summary>
        /// Granted once requested; Unknown before any request.
        /// </summary>
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (_granted)
            {
                return Task.FromResult(_granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Unknown);
            }
        }

        /// <summary>
        /// Nothing has been refused, so no rationale is due.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            lock (_granted)
            {
                foreach (var permission in permissions)
                {
                    _granted.Add(permission);
                    result[permission] = PermissionStatus.Granted;
                }
            }
            return Task.FromResult(result);
        }
    }
}
