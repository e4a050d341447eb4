using System;
using System.Collections;
using System.Windows.Forms;

namespace ElbeVel
{
	/// <summary>
	/// ListViewItemSorter for MainForm's status list: compares the text of the SortColumn sub-item
	/// without regard to case. Order None keeps the items as they are, Descending reverses.
	/// The column-click handlers start from SortColumn 0 and Order None.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{
		private int sortColumn = 0;
		private SortOrder order = SortOrder.None;
		private CaseInsensitiveComparer comparer = new CaseInsensitiveComparer();

		public int SortColumn
		{
			get { return sortColumn; }
			set { sortColumn = value; }
		}

		public SortOrder Order
		{
			get { return order; }
			set { order = value; }
		}

		public int Compare(object x, object y)
		{
			if (order == SortOrder.None)
				return 0;
			int result = comparer.Compare(((ListViewItem)x).SubItems[sortColumn].Text, ((ListViewItem)y).SubItems[sortColumn].Text);
			return order == SortOrder.Descending ? -result : result;
		}
	}

	/// <summary>
	/// The same text sort for the Feed Manager's lists.
	/// </summary>
	public class ListViewColumnSorterText : ListViewColumnSorter
	{
	}
}
