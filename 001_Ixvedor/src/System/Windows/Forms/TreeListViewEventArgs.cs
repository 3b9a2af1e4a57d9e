using System.ComponentModel;

namespace System.Windows.Forms
	{
	/// <summary>
	/// Arguments of TreeListViewEventHandler; only the delegates in TreeListViewAction.cs name it.
	/// </summary>
	public class TreeListViewEventArgs : EventArgs
		{
		}

	/// <summary>
	/// Arguments of TreeListViewCancelEventHandler.
	/// </summary>
	public class TreeListViewCancelEventArgs : CancelEventArgs
		{
		}
	}
