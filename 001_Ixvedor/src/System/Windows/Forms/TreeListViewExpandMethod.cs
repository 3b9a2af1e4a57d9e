/*
 * Declares a serializable four-member enum whose zero default is IconDbleClick.
 */
using System;

namespace System.Windows.Forms
	{
	[Serializable]
	public enum TreeListViewExpandMethod
		{
		IconDbleClick,
		EntireItemDbleClick,
		ItemOnlyDbleClick,
		None
		}
	}
