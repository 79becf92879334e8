/*
 * Handles highlight upload, edit, history and delete calls. Creation is posted as BSON together
 * with its video and thumbnail byte arrays, while edits go out as a form-encoded PUT.
 */
using System.Threading.Tasks;
using SynoNo.Api.Client;
using SynoNo.Api.Request;
using SynoNo.Api.Response;
using static SynoNo.Core.Extensions.ObjectExtensions;

namespace SynoNo.Api.Endpoints
{
	public class HighlightEndpoint
	{
		private readonly IHttpWrapper _http;

		public HighlightEndpoint(IHttpWrapper http)
		{
			_http = http;
		}

		public async Task<NewHighlightResponse> NewCloudHighlight(NewHighlightRequest request)
		{
			return await _http.PostBson<NewHighlightResponse>("api/v2/synono/highlight", request);
		}

		public async Task<EditHighlightResponse> UpdateCloudHighlight(EditHighlightRequest request)
		{
			return await _http.Put<EditHighlightResponse>("api/v2/synono/highlight", request.ToHttpCompatibleKeyValues());
		}

		public async Task<HistoryReponse> History()
		{
			return await _http.Get<HistoryReponse>($"api/v2/synono/highlight/history");
		}

		public async Task DeleteCloudHighlight(int id)
		{
			// The bool reply is discarded, so failures surface only as exceptions from the
			// wrapper.
			await _http.Delete<bool>($"api/v2/synono/highlight/{id}");
		}
	}
}
