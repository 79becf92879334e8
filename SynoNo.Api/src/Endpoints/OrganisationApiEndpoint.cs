/*
 * Searches organisations by name, using the SynoNo search type.
 */
using System;
using System.Threading.Tasks;
using SynoNo.Api.Client;
using SynoNo.Api.Response;
using static SynoNo.Core.Extensions.StringExtensions;

namespace SynoNo.Api.Endpoints
{
	public class OrganisationApiEndpoint
	{
		private readonly IHttpWrapper _http;

		public OrganisationApiEndpoint(IHttpWrapper http)
		{
			_http = http;
		}

		public async Task<FindNameResponse[]> FindByName(string name, int maxItems = 10)
		{
			// Trim throws NullReferenceException for a null name; the cleaned name is escaped so
			// it forms a single path segment.
			name = name.Trim().IosFixSingleQuote();
			return await _http.Get<FindNameResponse[]>($"api/v1/mobile/organisation/findname/{Uri.EscapeDataString(name)}?maxitems={maxItems}&SearchType=SynoNo");
		}
	}
}
