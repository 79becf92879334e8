/*
 * Error body of a failed request. GetMessage picks the first non-blank of error_description,
 * ErrorMessage and Message, and GetError returns Error only when it is not blank.
 */
using System.Linq;
using Newtonsoft.Json;

namespace SynoNo.Api.Response
{
	public class ErrorResponse
	{
		public string ErrorMessage { get; set; }
		public string Message { get; set; }
		public string Error { get; set; }
		[JsonProperty("error_description")]
		public string ErrorDescription { get; set; }
		public string ExceptionMessage { get; set; }

		public string GetError()
		{
			return new[] { Error }.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
		}

		public string GetMessage()
		{
			return new[] { ErrorDescription, ErrorMessage, Message }.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
		}
	}
}
