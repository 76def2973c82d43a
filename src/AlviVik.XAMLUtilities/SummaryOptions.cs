namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// What a summary is made for, handed to <see cref="ICreateSummary.CreateSummary"/>.
    /// </summary>
    public class SummaryOptions
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mode">The kind of summary asked for.</param>
        public SummaryOptions(SummaryMode mode)
        {
            this.Mode = mode;
        }

        /// <summary>
        /// The kind of summary asked for.
        /// </summary>
        public SummaryMode Mode { get; private set; }
    }
}
