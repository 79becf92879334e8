/*
 * Reply shapes for TeamsApiEndpoint: the full team list, or only a flag.
 */
using System.Collections.Generic;
using SynoNo.Api.Models;

namespace SynoNo.Api.Response
{
	public class TeamsResponse
	{
		public List<ApiTeam> Teams { get; set; }
	}

	public class AnyTeamsResponse
	{
		public bool HasTeams { get; set; }
	}
}
