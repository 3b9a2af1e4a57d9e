namespace Ixvedor.Library.Controls.Wizard
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Defines the behaviour of a wizard page that may be displayed
	/// <see cref="IWizardContainer">in a wizard container</see>.
	/// </summary>
	public interface IWizardPage : IDialogPage
	{
		/// <summary>Getter for the name of the control.</summary>
		/// <returns>Name of the control</returns>
		String Name{get;}
		/// <summary>Getter for the parent <see cref="IWizard">wizard</see></summary>
		/// <returns>The parent <see cref="IWizard">wizard</see></returns>
		/// <remarks>Settable so a page can be attached to its wizard after it is constructed.</remarks>
		IWizard Wizard{get; set;}
		/// <summary>
		/// Get-only, while PreviousPage is settable, so the back link can be reassigned from
		/// outside the page.
		/// </summary>
		IWizardPage NextPage{get;}
		IWizardPage PreviousPage{get; set;}
		/// <summary>Getter for whether the current page data is complete or not.</summary>
		/// <returns>true if the current page data is complete, false otherwise</returns>
		/// <summary>Setter for whether the current page data is complete or not.</summary>
		/// <param name="value">whether the current page data is complete or not</param>
		bool PageComplete{get; set;}
		/// <summary>Sets the message.</summary>
		/// <param name="newMessage">new message value</param>
		/// <param name="newType">new message type {NONE, INFORMATION, WARNING, ERROR}</param>
		void setMessage(String newMessage, int newType);
		/// <summary>
		/// Indicates whether the next page may be shown.
		/// </summary>
		/// <returns>true if the next page may be shown</returns>
		bool canFlipToNextPage();
	}
}
