namespace Ixvedor.Library.Controls.Listener
{
	using System.Collections;

	/// <summary>
	/// A list of listeners, each registered at most once.
	/// </summary>
	public class ListenerList
	{
		private ArrayList listeners;

		public ListenerList(int capacity)
		{
			listeners = new ArrayList(capacity);
		}

		/// <summary>Has no effect if an identical listener is already registered.</summary>
		public void add(object listener)
		{
			if (!listeners.Contains(listener))
				listeners.Add(listener);
		}

		public void remove(object listener)
		{
			listeners.Remove(listener);
		}

		public void clear()
		{
			listeners.Clear();
		}

		/// <summary>A copy, so a listener may remove itself while the list is walked.</summary>
		public object[] Listeners
		{
			get { return listeners.ToArray(); }
		}
	}
}
