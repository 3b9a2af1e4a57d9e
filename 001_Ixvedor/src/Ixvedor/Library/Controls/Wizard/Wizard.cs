namespace Ixvedor.Library.Controls.Wizard
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Abstract base class of a wizard: its pages in the order added, Next and Back follow that
	/// order. Subclasses implement performFinish.
	/// </summary>
	public abstract class Wizard : IWizard
	{
		private ArrayList pages = new ArrayList();
		private IWizardContainer container;
		private string windowTitle;
		private Bitmap defaultPageImage;
		private Font titleFont = new Font(Control.DefaultFont, FontStyle.Bold);
		private Font messageFont = Control.DefaultFont;

		public virtual void addPage(IWizardPage page)
		{
			pages.Add(page);
			page.Wizard = this;
		}

		/// <summary>Adds no pages; pages may also be added with addPage before the dialog opens.</summary>
		public virtual void addPages()
		{
		}

		/// <summary>True when every page is complete.</summary>
		public virtual bool canFinish()
		{
			foreach (IWizardPage page in pages)
				if (!page.PageComplete)
					return false;
			return true;
		}

		public virtual void createPageContent(ContainerControl pageContainer)
		{
			foreach (IWizardPage page in pages)
				if (page.GetComponent() == null)
					page.createComponent(pageContainer);
		}

		public virtual IWizardPage getNextPage(IWizardPage page)
		{
			int index = pages.IndexOf(page);
			return index < 0 || index == pages.Count - 1 ? null : (IWizardPage)pages[index + 1];
		}

		public virtual IWizardPage getPreviousPage(IWizardPage page)
		{
			int index = pages.IndexOf(page);
			return index <= 0 ? null : (IWizardPage)pages[index - 1];
		}

		public virtual IWizardPage getPage(string pageName)
		{
			foreach (IWizardPage page in pages)
				if (page.Name == pageName)
					return page;
			return null;
		}

		public virtual bool needsPreviousAndNextButtons()
		{
			return pages.Count > 1;
		}

		public virtual bool performCancel()
		{
			return true;
		}

		public abstract bool performFinish();

		/// <summary>Disposes the pages; safe to call more than once.</summary>
		public virtual void Dispose()
		{
			foreach (IWizardPage page in pages)
				page.Dispose();
		}

		public virtual Color TitleBarColor
		{
			get { return Color.White; }
		}

		public virtual Font MessageFont
		{
			get { return messageFont; }
			set { messageFont = value; }
		}

		public virtual Font TitleFont
		{
			get { return titleFont; }
			set { titleFont = value; }
		}

		public virtual IWizardContainer Container
		{
			get { return container; }
			set { container = value; }
		}

		public virtual Bitmap DefaultPageImage
		{
			get { return defaultPageImage; }
			set { defaultPageImage = value; }
		}

		public int PageCount
		{
			get { return pages.Count; }
		}

		public IWizardPage[] Pages
		{
			get { return (IWizardPage[])pages.ToArray(typeof(IWizardPage)); }
		}

		/// <summary>The first page, or null when there is none.</summary>
		public virtual IWizardPage StartingPage
		{
			get { return pages.Count == 0 ? null : (IWizardPage)pages[0]; }
		}

		public virtual string WindowTitle
		{
			get { return windowTitle; }
			set { windowTitle = value; }
		}

		public virtual bool HelpAvailable
		{
			get { return false; }
		}
	}
}
