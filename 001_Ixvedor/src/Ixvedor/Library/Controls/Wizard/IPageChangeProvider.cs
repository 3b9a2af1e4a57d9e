/*
 * Exposes the selected wizard page and lets IPageChangedListener objects subscribe to and
 * unsubscribe from page change notifications.
 */
using System.Windows.Forms;

namespace Ixvedor.Library.Controls.Wizard {
	public interface IPageChangeProvider {

		#region " Public Methods "

		void addPageChangedListener(IPageChangedListener listener);

		void removePageChangedListener(IPageChangedListener listener);

		#endregion

		#region " Public Properties "

		/// <summary>
		/// Gets the selected page.
		/// </summary>
		IWizardPage SelectedPage { get; }

		#endregion
	}
}
