using System;
using System.ComponentModel.Design;

namespace Ixvedor.Library.Controls.Wizard
{
	/// <summary>
	/// The root class for all event state objects.
	/// Provides a getSource() mehod.
	/// </summary>
	public class EventObject
	{
		protected object source;

		/// <summary>
		/// A null source is rejected, so getSource never returns null.
		/// </summary>
		public EventObject(object source)
		{
			if(source==null)
			{
				throw new ArgumentException("null source");
			}
			this.source=source;
		}

		public object getSource()
		{
			return source;
		}

		public override string ToString()
		{
			return GetType().FullName+"[source="+source+"]";
		}
	}
	/// <summary>
	/// State object for a WizardPageChangedEvent.
	/// </summary>
	public class PageChangedEvent:EventObject
	{
		protected internal object selectedPage;

		public virtual object SelectedPage
		{
			get
			{
				return selectedPage;
			}
		}

		public virtual IPageChangeProvider PageChangeProvider
		{
			get
			{
				// The cast assumes the source was given as an IPageChangeProvider, which the
				// PageChangedEvent constructor ensures.
				return (IPageChangeProvider)getSource();
			}
		}
		/// <summary>
		/// Constructs new WizardPageChangedEvent.
		/// </summary>
		/// <param name="source">IPageChangeProvider that fired the event.</param>
		/// <param name="selectedPage">Currently selected page.</param>
		public PageChangedEvent(IPageChangeProvider source,object selectedPage):base(source)
		{
			// A null page is rejected with NullReferenceException, so SelectedPage is never null
			// after construction.
			if(selectedPage==null)
			{
				throw new NullReferenceException();
			}
			this.selectedPage=selectedPage;
		}
	}
}
