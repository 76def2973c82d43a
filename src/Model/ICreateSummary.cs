/*
 * Contract for owned objects that produce a sequence of flow-document blocks from summary options.
 */
using System.Collections.Generic;
using System.Windows.Documents;

namespace AlviVik.XAMLUtilities
{
    public interface ICreateSummary : IOwnedObject
    {
        IEnumerable<Block> CreateSummary(SummaryOptions options);
    }
}
