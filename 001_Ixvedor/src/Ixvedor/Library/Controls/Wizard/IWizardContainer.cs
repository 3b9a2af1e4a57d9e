using System.Windows.Forms;

namespace Ixvedor.Library.Controls.Wizard
{
    /// <summary>
    /// jumpToPage clears the backNext stack but showPage does not; use jumpToPage only when back
    /// history should be dropped.
    /// </summary>
    public interface IWizardContainer
    {
        #region " Public Methods "

        /// <summary>
        /// Jumps to a different page of the wizard specified by page; clears the backNext stack.
        /// </summary>
        /// <param name="page">The page to jump to.</param>
        void jumpToPage(IWizardPage page);

        /// <summary>
        /// Displays a page in the wizard's container.
        /// </summary>
        /// <param name="page">The page to display.</param>
        void showPage(IWizardPage page);

		/// <summary>
		/// Update the buttons. This may include Help, Next, Finish, Previous and close (cancel) buttons.
		/// </summary>
		void updateButtons();

		/// <summary>
		/// Update the message in the container.
		/// </summary>
		void updateMessage();

		/// <summary>
		/// Update the title bar of the container with the title and message.
		/// </summary>
		void updateTitleBar();

        /// <summary>
		/// Set the dialog title of the container using the value from IWizard.WindowTitle
		/// </summary>
		void updateWindowTitle();

        #endregion

        #region " Public Properties "

        /// <summary>
        /// Read-only here; within this interface the page changes only through jumpToPage or
        /// showPage.
        /// </summary>
        IWizardPage CurrentPage { get; }
		/// <summary>
		/// EnableNavigation below is write-only, so a page that disables navigation must track that
		/// and re-enable it itself.
		/// </summary>
		Form Owner { get; }

		/// <summary>
		/// Enable or disable control navigation accross Next, Back and Cancel buttons.
		/// </summary>
		/// <remarks>
		/// Use this property to disable the Next, Back, and Cancel buttons. It is helpful
		/// when the current wizard page contains many controls such as a tree, list or grid 
		/// and the tap key and the shift+tab keys are used for naviagion between the controls. In this way the 
		/// user cannot accidentally leave the current page through the use of the tab key.
		/// </remarks>
		bool EnableNavigation { set; }

        #endregion
    }
}
