/*
 * Abstraction for asynchronously requesting a runtime permission, yielding whether it was granted.
 */
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace SynoNo.Managers
{
    public interface IPermissionManager
    {
        Task<bool> GetPermissionAsync(Permission permission);
    }
}
