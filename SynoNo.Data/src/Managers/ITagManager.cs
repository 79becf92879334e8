/*
 * Reads local tags and refreshes them from the API.
 */
using SynoNo.Data.PersistenceModels;
using System.Threading.Tasks;

namespace SynoNo.Data.Managers
{
    public interface ITagManager
    {
        Tag[] AllTags();

        Task DownloadTags();
    }
}
