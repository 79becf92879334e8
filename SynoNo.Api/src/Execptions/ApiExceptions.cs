/*
 * Exception types thrown by HttpWrapper.ThrowError. ApiAuthProviderException keeps the default
 * message and stores the server's message text in RedirectUrl.
 */
using System;

namespace SynoNo.Api.Execptions
{
	public class ApiException : Exception
	{
		public ApiException(string message) : base(message)
		{
		}
	}

	public class NotFoundException : Exception
	{
		public NotFoundException(string message) : base(message)
		{
		}
	}

	public class ApiAuthProviderException : Exception
	{
		public string RedirectUrl { get; set; }

		public ApiAuthProviderException(string url)
		{
			RedirectUrl = url;
		}
	}

	public class ApiUnathorizedException : Exception
	{
	}
}
