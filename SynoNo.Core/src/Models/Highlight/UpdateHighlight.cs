/*
 * Carries the fields for updating a highlight: organisation, team and name, with ids that may be
 * absent.
 */
namespace SynoNo.Core.Models.Highlight
{
    public class UpdateHighlight
    {
        public string Organisation { get; set; }
        public int? OrganisationId { get; set; }
        public int? TeamAId { get; set; }
        public string TeamAName { get; set; }
        public string Name { get; set; }
    }
}
