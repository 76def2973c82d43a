/*
 * Contract that prepares a flow-document section as a host under summary options and returns the
 * section to use.
 */
using System.Windows.Documents;

namespace AlviVik.XAMLUtilities
{
    public interface IInitializeTextHost
    {
        Section InitializeHost(Section host, SummaryOptions options);
    }
}
