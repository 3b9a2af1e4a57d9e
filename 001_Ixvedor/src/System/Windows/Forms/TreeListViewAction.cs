/*
 * Declares a serializable five-member action enum and handler delegates for TreeListView cancel
 * and plain event args.
 */
using System;

namespace System.Windows.Forms
	{
	[Serializable]
	public enum TreeListViewAction
		{
		ByKeyboard,
		ByMouse,
		Collapse,
		Expand,
		Unknown
		}

	public delegate void	TreeListViewCancelEventHandler(object sender,		 TreeListViewCancelEventArgs e);
	public delegate void	TreeListViewEventHandler	  (object sender,		 TreeListViewEventArgs		e);
	}
