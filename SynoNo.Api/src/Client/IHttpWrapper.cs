using SynoNo.Core.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SynoNo.Api.Client
{
    /// <summary>
    /// Contract for the HTTP layer: every call goes through one client whose base url and
    /// authorization header can be changed between requests.
    /// </summary>
    public interface IHttpWrapper
    {
        /// <summary>
        ///     Get from URL
        /// </summary>
        /// <typeparam name="T">Result Model</typeparam>
        /// <param name="url">Url to get</param>
        Task<T> Get<T>(string url);

        /// <summary>
        ///     Post JSON to url
        /// </summary>
        /// <typeparam name="T">Result Model</typeparam>
        /// <param name="url">Url to Post to</param>
        /// <param name="model">Actual model to post</param>
        Task<T> PostJson<T>(string url, object model);


        /// <summary>
        ///     Posting to a URL (With form data)
        /// </summary>
        /// <typeparam name="T">Return type of Api Call</typeparam>
        /// <param name="url">Url to Post to</param>
        /// <param name="formData">Serializable form data to post.</param>
        /// <param name="jsonPost">if true: post form data as JSON</param>
        Task<T> Post<T>(string url, IList<KeyValuePair<string, string>> formData, bool jsonPost = false);

        /// <summary>
        ///     Posting to a URL (With form data)
        /// </summary>
        /// <param name="url">Url to Post to</param>
        /// <param name="formData">Serializable form data to post.</param>
        /// <param name="jsonPost">if true: post form data as JSON</param>
        /// <returns>true if error occured.</returns>
        Task<bool> Post(string url, IList<KeyValuePair<string, string>> formData, bool jsonPost = false);

        /// <summary>
        /// Update the base url stored in the client
        /// </summary>
        void UpdateBaseUrl(string baseUrl);

        /// <summary>
        ///     Puts to a URL (With form data)
        /// </summary>
        /// <typeparam name="T">Return type of Api Call</typeparam>
        /// <param name="url">Url to Put to</param>
        /// <param name="formData">Serializable form data to post.</param>
        Task<T> Put<T>(string url, IList<KeyValuePair<string, string>> formData);

        /// <summary>
        ///     Delete the specified URL
        /// </summary>
        /// <typeparam name="T">Return type of Api Call</typeparam>
        /// <param name="url">Url to delete</param>
        Task<T> Delete<T>(string url);

        /// <summary>
        /// Sets the JWT token so that it can be used in the Http Authorization Header
        /// </summary>
        /// <param name="token">JWT token</param>
        void SetToken(IToken token);
        /// <summary>
        /// Posts the data serialized as BSON rather than JSON, so the server must accept a binary
        /// body.
        /// </summary>
        Task<T> PostBson<T>(string url, object data);

        /// <summary>
        /// Raised when the service rejects the request's authorization, so a caller can renew the
        /// token or sign in again instead of handling each failed call.
        /// </summary>
        event System.EventHandler AuthorizationFailed;
    }
}
