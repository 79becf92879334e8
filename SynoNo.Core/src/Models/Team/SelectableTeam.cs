/*
 * Team data for a picker list: optional internal and external ids, a name, a sport and a selection
 * flag.
 */
namespace SynoNo.Core.Models.Team
{
    public class SelectableTeam : BindableModel
    {
        public int? ExternalTeamId { get; set; }
        
        public int? TeamId { get; set; }

        public string TeamName { get; set; }

        public bool IsSelected { get; set; }

        public string Sport { get; set; }
        public int Id { get; set; }
    }
}
