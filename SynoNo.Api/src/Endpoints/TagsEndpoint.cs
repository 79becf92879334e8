/*
 * Looks up tags by text or lists them all.
 */
using System;
using System.Threading.Tasks;
using SynoNo.Api.Client;
using SynoNo.Api.Response;

namespace SynoNo.Api.Endpoints
{
	public class TagsEndpoint
	{
		private readonly IHttpWrapper _http;

		public TagsEndpoint(IHttpWrapper http)
		{
			_http = http;
		}

		public async Task<TagsResponse[]> Find(string tag, int maxItems = 10)
		{
			// The trimmed tag is escaped into a single path segment, and maxItems goes in the
			// query string.
			tag = tag.Trim();
			return await _http.Get<TagsResponse[]>($"api/v1/synono/tags/find/{Uri.EscapeDataString(tag)}?maxitems={maxItems}");
		}

		public async Task<TagsResponse[]> All()
		{
			return await _http.Get<TagsResponse[]>($"api/v1/synono/tags");
		}
	}
}
