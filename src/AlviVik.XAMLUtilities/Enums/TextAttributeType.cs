namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// Enumeration controlling how attributes are accommodated when HTML is detected.
    /// </summary>
    public enum TextAttributeType
    {
        /// <summary>
        /// Simple text attributes.
        /// </summary>
        Simple,

        /// <summary>
        /// CSS attributes.
        /// </summary>
        Css,
    }
}
