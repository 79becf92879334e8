/*
 * Reads the teams of an organisation by the id in the path, either as the full list or as a flag
 * saying whether any exist.
 */
using System.Threading.Tasks;
using SynoNo.Api.Client;
using SynoNo.Api.Request;
using SynoNo.Api.Response;
using static SynoNo.Core.Extensions.StringExtensions;

namespace SynoNo.Api.Endpoints
{
	public class TeamsApiEndpoint
	{
		private readonly IHttpWrapper _http;

		public TeamsApiEndpoint(IHttpWrapper http)
		{
			_http = http;
		}

		public async Task<TeamsResponse> Get(int organisationId)
		{
			return await _http.Get<TeamsResponse>($"api/v1/synono/teams/{organisationId}");
		}

		public async Task<AnyTeamsResponse> Any(int organisationId)
		{
			return await _http.Get<AnyTeamsResponse>($"api/v1/synono/teams/{organisationId}/any");
		}
	}
}
