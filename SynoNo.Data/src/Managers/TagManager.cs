/*
 * Keeps the local tag table as a copy of the API's tag list. AllTags reads only the local store.
 */
using SynoNo.Api.Client;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using System.Linq;
using System.Threading.Tasks;

namespace SynoNo.Data.Managers
{
    public class TagManager : ITagManager
    {
        private readonly ISportyApi _sportyApi;
        private readonly ITagStore _tagStore;

        public TagManager(
            ISportyApi sportyApi,
            ITagStore tagStore)
        {
            _sportyApi = sportyApi;
            _tagStore = tagStore;
        }

        public Tag[] AllTags()
        {
            return _tagStore.All().ToArray();
        }

        /// <summary>
        /// A null response leaves the store unchanged. Otherwise all tags are replaced.
        /// </summary>
        public async Task DownloadTags()
        {
            var res = await _sportyApi.Tags.All();
            if (res == null) return;

            _tagStore.DeleteAll();
            // Tags with the same name collapse into one that keeps the first entry's Id. For
            // example, {3,"Goal"} and {7,"Goal"} become a single "Goal" with Id 3.
            var tags = res.GroupBy(x => x.Name)
                .Select(x => new Tag()
                {
                    Name = x.Key,
                    Id = x.First().Id
                })
                .ToArray();
            _tagStore.AddRange(tags);
        }
    }
}
