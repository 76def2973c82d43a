/*
 * Wraps a subclass comparison and negates it when SortDirection is Descending; a null or Ascending
 * direction leaves the result unchanged, so -1 becomes 1 only for descending.
 */
using System.Collections;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
    public abstract class DirectionalComparer : IComparer
    {
        public int Compare(object x, object y) {
            int retVal = this.CompareInternal(x, y);
            if (this.SortDirection == ListSortDirection.Descending && this.SortDirection != null) {
                return -retVal;
            }
            return retVal;
        }

        protected abstract int CompareInternal(object x, object y);

        public ListSortDirection? SortDirection { get; set; }
    }

}
