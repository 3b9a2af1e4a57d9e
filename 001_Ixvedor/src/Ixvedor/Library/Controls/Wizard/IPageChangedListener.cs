/*
 * Callback contract: implementers receive a PageChangedEvent through pageChanged.
 */
using System.Windows.Forms;

namespace Ixvedor.Library.Controls.Wizard {
	public interface IPageChangedListener {
		#region " Public Methods "

		void pageChanged(PageChangedEvent pageChangedEvent);

		#endregion

	}
}
