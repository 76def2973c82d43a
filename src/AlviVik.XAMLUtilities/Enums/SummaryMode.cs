namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// Enumeration of the various linear formats available.
    /// </summary>
    public enum SummaryMode
    {
        /// <summary>
        /// Summary
        /// </summary>
        Summary,

        /// <summary>
        /// Detailed summary
        /// </summary>
        DetailedSummary,

        /// <summary>
        /// Export
        /// </summary>
        Export,
    }
}
