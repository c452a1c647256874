/*
 * Sorts ListViewGroups by header text in the current culture, and flips the sign for Descending.
 * Any other order, including None, sorts ascending.
 */
using System;

namespace zeus
{
    /// <summary>
    /// Orders thumbnail groups by their header.
    /// </summary>
    public class ListViewGroupSorter : System.Collections.IComparer
    {
        private readonly System.Windows.Forms.SortOrder order;

        public ListViewGroupSorter(System.Windows.Forms.SortOrder order)
        {
            this.order = order;
        }

        public int Compare(object x, object y)
        {
            int result = string.Compare(((System.Windows.Forms.ListViewGroup)x).Header, ((System.Windows.Forms.ListViewGroup)y).Header, StringComparison.CurrentCulture);
            return order == System.Windows.Forms.SortOrder.Descending ? -result : result;
        }
    }
}
