/*
 * Groups the endpoint classes behind one object. Every endpoint receives the same IHttpWrapper, so
 * a token or base URL set through SetToken or UpdateBaseUrl applies to calls from all of them.
 */
using System.Net.Http;
using SynoNo.Api.Endpoints;
using SynoNo.Api.Execptions;
using SynoNo.Api.Response;
using SynoNo.Core.Abstractions;

namespace SynoNo.Api.Client
{
	public partial interface ISportyApi
	{
		void UpdateBaseUrl(string baseUrl);
	}

	public class SportyApi : ISportyApi
	{
		private readonly IHttpWrapper _http;

		public SportyApi(IHttpWrapper http)
		{
			_http = http;
			Auth = new AuthApiEndpoint(http);
			Organisation = new OrganisationApiEndpoint(http);
			Teams = new TeamsApiEndpoint(http);
			Tags = new TagsEndpoint(http);
			Highlights = new HighlightEndpoint(http);
		}

		/// <summary>
		/// Has the same effect as AuthApiEndpoint.SetToken, since both reach the shared wrapper.
		/// </summary>
		public void SetToken(IToken token)
		{
			_http.SetToken(token);
		}

		public void UpdateBaseUrl(string baseUrl)
		{
			_http.UpdateBaseUrl(baseUrl);
		}

		public TeamsApiEndpoint Teams { get; set; }
		public TagsEndpoint Tags { get; }
		public HighlightEndpoint Highlights { get; }
		public AuthApiEndpoint Auth { get; }
		public OrganisationApiEndpoint Organisation { get; }
	}
}
