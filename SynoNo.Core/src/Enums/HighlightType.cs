namespace SynoNo.Core.Enums
{
    public enum HighlightType
    {
        /// <summary>
        /// Ordinal values are in declaration order, so inserting a member shifts them.
        /// </summary>
        Dummy,
        /// <summary>
        /// Highlight has been saved but we need the user to finish off details.
        /// </summary>
        UserActionRequired,
        Kept
    }
}
