/*
 * Builds summary document blocks for a list model. An observable list produces one summary block,
 * and a plain enumerable produces one section for each item that can summarize itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Collections;
using AlviVik.TDMCore;

namespace AlviVik.XAMLUtilities
{
  public class SummaryListViewModel : ListViewModel, ICreateSummary, IInitializeTextHost
  {
    public SummaryListViewModel(string name, IEnumerable list)
      : base(name, list)
    {
    }

    public SummaryListViewModel(IEnumerable items)
      : base(items)
    {
    }

    public IEnumerable<Block> CreateSummary(SummaryOptions options)
    {
      IEnumerable items = Model as IEnumerable;
      IObservableList observableItems = Model as IObservableList;
      if (observableItems != null)
      {
        yield return TransformedListHelpers.GetSummaryBlock(observableItems, options);
      }
      else if(items != null)
      {
        // Items that do not implement ICreateSummary are skipped, and a model that is neither kind
        // of list yields no blocks.
        foreach (Section section in from c in ((IEnumerable)Model).OfType<ICreateSummary>()
                              select FormattingHelpers.GetSummaryBlock(c, options))
        {
          yield return section;
        }
        
      }
      yield break;

    }

    public Section InitializeHost(Section host, SummaryOptions options)
    {
      // Binds the host's visibility to the path Model.ListView.Count, then returns the same host
      // section.
      FormattingHelpers.BindIsVisible(host, null, "Model.ListView.Count");
      return host;
    }
  }
}
