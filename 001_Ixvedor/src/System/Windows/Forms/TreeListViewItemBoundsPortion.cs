/*
 * Declares a serializable five-member enum whose zero default is Entire.
 */
using System;

namespace System.Windows.Forms
	{
	[Serializable]
	public enum TreeListViewItemBoundsPortion
		{
		Entire,
		Icon,
		Label,
		ItemOnly,
		PlusMinus
		}
	}
