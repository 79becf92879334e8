/*
 * Abstraction for an asynchronous update check whose outcome is not returned to the caller.
 */
using System.Threading.Tasks;

namespace SynoNo.Managers
{
    public interface IVersionManager
    {
        Task UpdateCheck();
    }
}
