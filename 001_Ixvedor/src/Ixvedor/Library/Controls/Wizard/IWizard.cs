using System;
using System.Windows.Forms;
using System.Drawing;

namespace Ixvedor.Library.Controls.Wizard {
	/// <summary>
	/// Per performFinish's remarks, the container disposes of itself once performFinish returns
	/// true.
	/// </summary>
	public interface IWizard : IDisposable {
		#region " Public Methods "

		void addPages();

		/// <summary>
		/// Decides whether Finish is allowed; performFinish then returns true to close or false to
		/// stay open.
		/// </summary>
		bool canFinish();

		void createPageContent(ContainerControl pageContainer);

		IWizardPage getNextPage(IWizardPage page);

		IWizardPage getPage(string pageName);

		IWizardPage getPreviousPage(IWizardPage page);

		bool needsPreviousAndNextButtons();

		/// <summary>
		/// This method allows the wizard to provide a contorl or check data when
		/// the cancel button is clicked.
		/// </summary>
		/// <remarks>
		/// Users do not call performCancel; it is called for the user by the 
		/// wizard container when the _cancelButton is clicked. Use this method
		/// to provide feedback when a cancel has been activated.
		/// 
		/// USed the Wizard's Container property to display messages.
		/// </remarks>
		bool performCancel();

		/// <summary>
		/// Perform the finish event and return a boolean to the container which cause
		/// the wizard to be closed.
		/// </summary>
		/// <remarks>
		/// This method releases any resouces that were used by the Wizard and return 
		/// ture to Wizard container, which then disposes of its self.
		/// </remarks>
		/// <returns>True to close the Wizard return false to keep the wizard open</returns>
		bool performFinish();

		#endregion

		#region " Public Properties "

		Color TitleBarColor { get; }

		Font MessageFont { get; set; }

		Font TitleFont { get; set; }
		/// <summary>
		/// performCancel shows its feedback through this container, so assign it before cancel can
		/// be clicked.
		/// </summary>
		IWizardContainer Container { get; set; }

		Bitmap DefaultPageImage { get; }

		int PageCount { get; }

		IWizardPage[] Pages { get; }

		IWizardPage StartingPage { get; }

		string WindowTitle { get; }

		bool HelpAvailable { get; }

		#endregion

	}
}
