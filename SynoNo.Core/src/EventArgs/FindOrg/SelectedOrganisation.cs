/*
 * Event data carrying a chosen organisation's id and name, which are set once in the constructor
 * and read-only afterwards.
 */
namespace SynoNo.Core.EventArgs.FindOrg
{
    public class SelectedOrganisation : System.EventArgs
    {
        public int OrganisationId { get; }

        public string OrganisationName { get; }

        public SelectedOrganisation(int organisationId, string organisationName)
        {
            OrganisationId = organisationId;
            OrganisationName = organisationName;
        }
    }
}
