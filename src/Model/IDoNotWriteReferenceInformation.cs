namespace AlviVik.XAMLUtilities
{
    /// <summary>
    /// Marks an object that a reference to it saves by its ID alone: its own information goes along only in an export.
    /// </summary>
    public interface IDoNotWriteReferenceInformation
    {
    }
}
