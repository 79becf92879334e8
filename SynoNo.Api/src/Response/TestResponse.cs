/*
 * Holds three DateTime values deserialised from a response body.
 */
using System;

namespace SynoNo.Api.Response
{
	public class TestResponse
	{
		public DateTime uactual { get; set; }
		public DateTime utc { get; set; }
		public DateTime local { get; set; }
	}
}
