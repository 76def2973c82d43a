using System.Collections;
using System.Windows.Data;

namespace AlviVik.TDMCore
{
    /// <summary>
    /// A sortable, filterable view of a list
    /// </summary>
    public class ObservableListView : ListCollectionView
    {
        public ObservableListView(IList list)
            : base(list)
        {
        }
    }
}
