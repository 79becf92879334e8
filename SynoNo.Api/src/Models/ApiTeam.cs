/*
 * Team record returned inside TeamsResponse; Id and ExternalTeamId are nullable and may be absent.
 */
namespace SynoNo.Api.Models
{
	public class ApiTeam
	{
		public int SortOrder { get; set; }
		public string Grade { get; set; }
		public string Sport { get; set; }
		public int Year { get; set; }
		public string TeamName { get; set; }
		public int? Id { get; set; }
		public string DisplayName { get; set; }
		public int? ExternalTeamId { get; set; }
	}
}
