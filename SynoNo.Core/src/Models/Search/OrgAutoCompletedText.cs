namespace SynoNo.Core.Models.Search
{
    public class OrgAutoCompletedText
    {
        /// <summary>
        /// Splits a suggestion into the typed part and the full text for display.
        /// </summary>
        public OrgAutoCompletedText(string str, string searchedQuery, int organisationId)
        {
            FullText = str;
            HighlightedText = searchedQuery;
            OrganisationId = organisationId;
            // The rest of str after the typed part. Throws ArgumentOutOfRangeException when the
            // query is longer than str.
            NormalText = str.Substring(searchedQuery.Length);
        }

        public string HighlightedText { get; set; }
        
        public string NormalText { get; set; }
        
        public string FullText { get; set; }
        
        public int OrganisationId { get; set; }
    }
}
