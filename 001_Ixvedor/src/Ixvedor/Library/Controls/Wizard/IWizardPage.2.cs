using System.Windows.Forms;

namespace Ixvedor.Library.Controls.Wizard {
	/// <summary>
	/// A ContainerPage is a UserControl and this interface provides the 
	/// methods for sending messages and recieving notification from the 
	/// container.
	/// </summary>
	public interface IWizardPage : IDialogPage {
		#region " Public Methods "

		/// <summary>
		/// Decide if the user can flip to the next page
		/// </summary>
		/// <returns>True to allow the flipping to the next page. False to 
		///  deny flipping to the next page.</returns>
		bool canFlipToNextPage();

		#endregion

		#region " Public Properties "

		string Name { get; }

		/// <summary>
		/// Get-only, while PreviousPage is settable, so the back link can be reassigned from
		/// outside the page.
		/// </summary>
		IWizardPage NextPage { get; }

		IWizardPage PreviousPage { get; set; }

		/// <summary>
		/// Settable so a page can be attached to its wizard after it is constructed.
		/// </summary>
		IWizard Wizard { get; set; }

		/// <summary>
		/// Gets a value indicating whether the page is complete
		/// </summary>
		/// <value>
		/// 'true' to indicate that the page is complete. 'false' to indicate
		///  that the pages is incomplete.
		/// </value>
		bool PageComplete { get; }

		#endregion

	}
}
