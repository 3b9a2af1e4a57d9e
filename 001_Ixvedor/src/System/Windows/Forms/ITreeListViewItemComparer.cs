/*
 * An IComparer that also carries a settable sort column and SortOrder.
 */
using System.Collections;

namespace System.Windows.Forms
	{
	public interface ITreeListViewItemComparer:	IComparer
		{
		int						Column		{get; set;}

		SortOrder				SortOrder	{get; set;}
		}
	}
