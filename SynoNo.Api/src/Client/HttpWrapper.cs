/*
 * Sends HTTP requests for the API endpoint classes and turns replies into typed objects or
 * exceptions. Each call builds a fresh HttpClient through GetClient, which adds the base URL, API
 * key, device id and, once SetToken has run, a Bearer header, so SetToken and UpdateBaseUrl only
 * affect later calls. Most methods first ask IConnectivity and return default(T) or false when
 * offline instead of sending. A non-success status goes to ThrowError, which always throws, and
 * success bodies go to ProcessResult or ProcessBsonResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using SynoNo.Api.Execptions;
using SynoNo.Api.Response;
using SynoNo.Core;
using SynoNo.Core.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace SynoNo.Api.Client
{
	public class HttpWrapper : IHttpWrapper
	{
		/// <summary>
		/// Sent as the apikey header on every request built by GetClient.
		/// </summary>
		private const string ApiKey = AppSettings.SportyApiKey;

		private string _baseUrl;
		private readonly IDeviceIdService _deviceIdService;
		/// <summary>
		/// Null until SetToken is called; while null, requests go out with no Authorization header.
		/// </summary>
		private IToken _token;
		private readonly IConnectivity _connectivity;
		private readonly IMessageHub _messageHub;

		public HttpWrapper(IConnectivity connectivity, IMessageHub messageHub, string baseUrl, IDeviceIdService deviceIdService)
		{
			_connectivity = connectivity;
			_messageHub = messageHub;
			_baseUrl = baseUrl;
			_deviceIdService = deviceIdService;
		}

		private HttpClient GetClient()
		{
			// A new client per call keeps PostBson's Accept change on its own client, and relative
			// paths from the endpoints resolve against _baseUrl.
			var client = new HttpClient();
			client.BaseAddress = new Uri(_baseUrl);
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			client.DefaultRequestHeaders.Add("apikey", ApiKey);
			client.DefaultRequestHeaders.Add("DeviceId", _deviceIdService.Id);
			if (_token != null)
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token.AccessToken);
            
			return client;
		}
		
		/// <summary>
		/// Serialises the body as BSON and asks for BSON back; a JSON reply is read too.
		/// </summary>
		public async Task<T> PostBson<T>(string url, object data)
		{
			using (var stream = new MemoryStream())
			using (var bson = new BsonWriter(stream))
			{
				var serializer = new JsonSerializer();
				serializer.Serialize(bson, data);

				var client = GetClient();
				// Replaces the JSON Accept set by GetClient so the server is asked for BSON only.
				client.DefaultRequestHeaders.Accept.Clear();
				client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/bson"));

				var bsonContent = new ByteArrayContent(stream.ToArray());
				bsonContent.Headers.ContentType = new MediaTypeHeaderValue("application/bson");

				// No connectivity check runs here, so this method does not return default for
				// being offline.
				var response = await client.PostAsync(url, bsonContent);

				if (!response.IsSuccessStatusCode)
					await ThrowError(response);

				return await ProcessBsonResult<T>(response);
			}
		}

		public void UpdateBaseUrl(string baseUrl)
		{
			_baseUrl = baseUrl;
		}

		/// <summary>
		/// Raised by ThrowError just before it throws ApiUnathorizedException.
		/// </summary>
		public event EventHandler AuthorizationFailed;

		public async Task<T> Get<T>(string url)
		{
			// Offline gives default(T), which is null for classes and false or 0 for value types,
			// so callers test the result for null.
			if (!_connectivity.HasInternetAccess())
			{
				return default(T);
			}

			var response = await GetClient().GetAsync(url);

			if (!response.IsSuccessStatusCode)
				await ThrowError(response);

			return await ProcessResult<T>(response);
		}

		public async Task<T> Post<T>(string url, IList<KeyValuePair<string, string>> formData, bool jsonPost = false)
		{
			if (!_connectivity.HasInternetAccess())
			{
				return default(T);
			}

			var http = GetClient();

			HttpResponseMessage response;
			// Form encoding is the default; with jsonPost the pair list is serialised as JSON,
			// which Json.NET writes as an array of objects with Key and Value members.
			if (!jsonPost)
			{
				var content = new FormUrlEncodedContent(formData);
				response = await http.PostAsync(url, content);
			}
			else
			{
				var content = new StringContent(JsonConvert.SerializeObject(formData), Encoding.UTF8, "application/json");
				response = await http.PostAsync(url, content);
			}

			if (!response.IsSuccessStatusCode)
				await ThrowError(response);

			return await ProcessResult<T>(response);
		}

		public async Task<T> PostJson<T>(string url, object model)
		{
			if (!_connectivity.HasInternetAccess())
			{
				return default(T);
			}

			var http = GetClient();

			var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
			var response = await http.PostAsync(url, content);

			if (!response.IsSuccessStatusCode)
				await ThrowError(response);

			return await ProcessResult<T>(response);
		}

		/// <summary>
		/// Same as Post&lt;T&gt; but ignores the body: true on success, false when offline, and an
		/// exception on any error status.
		/// </summary>
		public async Task<bool> Post(string url, IList<KeyValuePair<string, string>> formData, bool jsonPost = false)
		{
			if (!_connectivity.HasInternetAccess())
			{
				return false;
			}

			var http = GetClient();

			HttpResponseMessage response;
			if (!jsonPost)
			{
				var content = new FormUrlEncodedContent(formData);
				response = await http.PostAsync(url, content);
			}
			else
			{
				var content = new StringContent(JsonConvert.SerializeObject(formData), Encoding.UTF8, "application/json");
				response = await http.PostAsync(url, content);
			}

			if (!response.IsSuccessStatusCode)
				await ThrowError(response);
			return true;
		}

		public async Task<T> Put<T>(string url, IList<KeyValuePair<string, string>> formData)
		{
			if (!_connectivity.HasInternetAccess())
			{
				return default(T);
			}

			var http = GetClient();

			var content = new FormUrlEncodedContent(formData);
			var response = await http.PutAsync(url, content);

			if (!response.IsSuccessStatusCode)
				await ThrowError(response);

			return await ProcessResult<T>(response);
		}

		public async Task<T> Delete<T>(string url)
		{
			if (!_connectivity.HasInternetAccess())
			{
				return default(T);
			}

			var response = await GetClient().DeleteAsync(url);

			if (!response.IsSuccessStatusCode)
				await ThrowError(response);

			return await ProcessResult<T>(response);
		}

		/// <summary>
		/// GetClient sends it as the Bearer Authorization header of every request.
		/// </summary>
		public void SetToken(IToken token)
		{
			_token = token;
		}

		private async Task<T> ProcessBsonResult<T>(HttpResponseMessage response)
		{
			// MediaType drops any parameters, so application/bson followed by a charset parameter
			// still selects the BSON reader.
			if (response.Content.Headers.ContentType?.MediaType == "application/bson")
				using (var bson = new BsonReader(await response.Content.ReadAsStreamAsync()))
					return new JsonSerializer().Deserialize<T>(bson);

			var result = await response.Content.ReadAsStringAsync();
			
			return JsonConvert.DeserializeObject<T>(result);
		}
		
		/// <summary>
		/// Deserialises the body as JSON text, or as BSON when the server sends that.
		/// </summary>
		private async Task<T> ProcessResult<T>(HttpResponseMessage response)
		{
			var result = await response.Content.ReadAsStringAsync();

			if (response.Content.Headers.ContentType != null)
			{
				// Each raw Content-Type value is compared exactly, so only a bare application/bson
				// value diverts to ProcessBsonResult.
				var contentType = response.Content.Headers.GetValues("Content-Type");

				if (contentType.Any(x => x == "application/bson"))
				{
					return await ProcessBsonResult<T>(response);
				}
			}

			return JsonConvert.DeserializeObject<T>(result);
		}

		private async Task ThrowError(HttpResponseMessage response)
		{
			// The body decides the error path: a JSON object is parsed into ErrorResponse, a
			// quoted string becomes the message with its quotes removed, and anything else uses
			// the status reason phrase.
			var content = await response.Content.ReadAsStringAsync();

			ErrorResponse error;
			try
			{
				if (content.StartsWith("{"))
					error = JsonConvert.DeserializeObject<ErrorResponse>(content);
				else if (content.StartsWith("\""))
					throw new ApiException(content.Replace("\"", ""));
				else
					throw new ApiException(response.ReasonPhrase);
			}
			catch (Exception ex)
			{
				// Every exception from the try, including the ApiExceptions thrown inside it and
				// Json.NET parse errors, is rethrown as a new ApiException with the same message.
				throw new ApiException(ex.Message);
			}

			// Only this exact message, compared case-insensitively, counts as an authorisation
			// failure; listeners are notified before the exception propagates.
			if (error.Message?.Equals("Attempted to perform an unauthorized operation.", StringComparison.CurrentCultureIgnoreCase) ?? false)
			{
				AuthorizationFailed?.Invoke(this, EventArgs.Empty);
				throw new ApiUnathorizedException();
			}

			// For account_notlinked the message text is passed as the RedirectUrl of
			// ApiAuthProviderException.
			if (error.GetError() == "account_notlinked")
				throw new ApiAuthProviderException(error.GetMessage());

			// GetMessage returns null when every message field is blank, which gives an
			// ApiException carrying the default exception message.
			throw new ApiException(error.GetMessage());
		}
	}
}
