/*
 * Contract for exporting to a file name, with a default file name and extension.
 */
namespace AlviVik.XAMLUtilities
{
    public interface IExportable
    {
        void Export(string filename);

        string DefaultFilename { get; }

        string DefaultExtension { get; }
    }
}
