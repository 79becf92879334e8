/*
 * Deserialised directly from a JSON array of history items.
 */
using System.Collections.Generic;

namespace SynoNo.Api.Response
{
	public class HistoryReponse : List<HistoryItem>
	{
	}
}
