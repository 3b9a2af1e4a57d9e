namespace Ixvedor.Library.Controls.Wizard
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Abstract base class that implements the <see cref="IWizardPage"/> and <see cref="IDialogPage"/>
	/// interfaces.
	/// </summary>
	public abstract class WizardPage : DialogPage, IWizardPage
	{
		/// <summary>
		/// name is fixed once the page is built; Name and ToString return it.
		/// </summary>
		private String                  name;
		private IWizard                 wizard;
		private IWizardPage             previousPage;
		/// <summary>
		/// Pages start complete, so by default Next is blocked only when NextPage is null.
		/// </summary>
		private bool                    isPageComplete = true;

		/// <summary>Constructor.</summary>
		/// <param name="pageName">Name of the page.</param>
		protected internal WizardPage(string pageName):this(pageName, null, null)
		{
		}

		/// <summary>Constructor.</summary>
		/// <param name="pageName">Name of the page.</param>
		/// <param name="title">Title of the page.</param>
		protected internal WizardPage(string pageName, string title):this(pageName, title, null)
		{
		}

		/// <summary>Constructor.</summary>
		/// <param name="pageName">Name of the page.</param>
		/// <param name="title">Title of the page.</param>
		/// <param name="titleImage">Title image of the page.</param>
		protected internal WizardPage(string pageName, String title, Bitmap titleImage):base(title, titleImage)
		{
			// A page must have a name. A null name fails here, when the page is built.
			if(pageName == null)
			{
				throw new NullReferenceException();
			}

			this.name = pageName;
		}

		/// <summary>Getter for the container of the parent <see cref="IWizard"/>.</summary>
		/// <returns>The <see cref="IWizardContainer"/> handling the parent <see cref="IWizard"/>.</returns>
		protected internal virtual IWizardContainer Container
		{
			get
			{
				// Stays null until a wizard is assigned, and also when that wizard has no
				// container. Every notify step below first checks CurrentPage, which covers both
				// cases.
				if (wizard == null)
					return null;
				else
					return wizard.Container;
			}
		}

		/// <summary>Getter for the title image.</summary>
		/// <returns>The title image.</returns>
		/// <returns>The title image.</returns>
		public virtual Bitmap Image
		{
			get
			{
				Bitmap image = base.Image;

				// Falls back to the wizard's default page image only when the page has none of its
				// own.
				if (image == null && wizard != null)
				{
					return wizard.DefaultPageImage;
				}

				return image;
			}
			set
			{
				base.Image = value;
				// Only the page on show triggers a title bar refresh. Other pages just store the
				// value.
				if(CurrentPage)
				{
					Container.updateTitleBar();
				}
			}
		}

		/// <summary>Getter for the name of this page.</summary>
		/// <returns>The name.</returns>
		/// <returns>name of the page.</returns>
		virtual public string Name
		{
			get {return this.name;}
		}

		/// <summary>Getter for the next <see cref="IWizardPage"/> to display.</summary>
		/// <returns>The next <see cref="IWizardPage"/> if it exists, null otherwise.</returns>
		public virtual IWizardPage NextPage
		{
			get
			{
				if (wizard == null)
				{
					return null;
				}

				return wizard.getNextPage(this);
			}
		}

		/// <summary>Getter for the previos <see cref="IWizardPage"/> </summary>
		/// <returns>The previouse <see cref="IWizardPage"/> if it exists, null otherwise.</returns>
		/// <summary>Setter for the previos <see cref="IWizardPage">page</see></summary>
		/// <param name="value">The new previouse <see cref="IWizardPage">page</see> to be set</param>
		public virtual IWizardPage PreviousPage
		{
			get
			{
				// An explicitly set previous page, such as the page the user came from, comes
				// before the wizard's own ordering.
				if (previousPage != null)
				{
					return previousPage;
				}

				if (wizard == null)
				{
					return null;
				}

				return wizard.getPreviousPage(this);
			}
			set { this.previousPage = value; }
		}

		/// <summary>Getter for the parent <see cref="ContainerControl">control</see>.</summary>
		/// <returns>The parent <see cref="ContainerControl">control</see>.</returns>
		public override ContainerControl Owner
		{
			get
			{
				IWizardContainer container = Container;

				if (container == null)
				{
					return null;
				}

				return container.Owner;
			}
		}

		/// <summary>Getter for the parent <see cref="IWizard"/> </summary>
		/// <returns>The parent <see cref="IWizard"/> </returns>
		/// <summary>Setter for the wizard.</summary>
		/// <param name="value">The new wizard value</param>
		public virtual IWizard Wizard
		{
			get { return this.wizard; }
			set { this.wizard = value; }
		}

		/// <summary>Gets whether this page is the current page.</summary>
		/// <returns><tt>true</tt> if the current page, <tt>false</tt> otherwise.</returns>
		protected internal virtual bool CurrentPage
		{
			// Compares by reference with the container's current page, so only that exact page
			// object counts.
			get {return (Container != null) && (this == Container.CurrentPage);}
		}

		/// <summary>Getter for the pageComplete flag.</summary>
		/// <returns><tt>true</tt> if the page data is complete, <tt>false</tt> otherwise.</returns>
		/// <summary>Setter for the pageComplete flag.</summary>
		/// <param name="value"><tt>true</tt> if the page data is complete, <tt>false</tt> otherwise.</param>
		public virtual bool PageComplete
		{
			get { return this.isPageComplete; }
			set
			{
				isPageComplete = value;
				// Updates the buttons right away so Next and Finish reflect the new state while
				// this page is on show.
				if (CurrentPage)
				{
					Container.updateButtons();
				}
			}
		}

		/// <summary>Setter for the description.</summary>
		/// <param name="value">The new description value</param>
		public override string Description
		{
			set
			{
				base.Description = value;
				if (CurrentPage)
				{
					Container.updateTitleBar();
				}
			}
		}

		/// <summary>Setter for the error message.</summary>
		/// <param name="value">The new error message value</param>
		public override string ErrorMessage
		{
			set
			{
				base.ErrorMessage = value;
				if (CurrentPage)
				{
					Container.updateMessage();
				}
			}
		}

		/// <summary>Setter for the title.</summary>
		/// <param name="value">The new title value</param>
		public override string Title
		{
			set
			{
				base.Title = value;
				if (CurrentPage)
				{
					Container.updateTitleBar();
				}
			}
		}

		/// <summary>
		/// Indicates whether the next page may be shown.
		/// </summary>
		/// <returns>
		/// true if the next page may be shown
		/// </returns>
		/// <seealso cref="NextPage"/>
		public virtual bool canFlipToNextPage()
		{
			// Both conditions are needed: complete data, and a page to go to. The last page
			// therefore never allows flipping forward.
			return PageComplete && (NextPage != null);
		}

		/// <summary>Sets the message.</summary>
		/// <param name="newMessage">New message</param>
		/// <param name="newType">New type, should be one of {NONE, INFORMATION, WARNING or ERROR}</param>
		public override void setMessage(String newMessage, int newType)
		{
			base.setMessage(newMessage, newType);
			if (CurrentPage)
			{
				Container.updateMessage();
			}
		}

		/// <summary>Return a string representation of the object</summary>
		public override string ToString()
		{
			return this.name;
		}
	}
}
