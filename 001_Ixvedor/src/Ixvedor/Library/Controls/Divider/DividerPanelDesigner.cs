using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Ixvedor.Library.Controls.Divider
{
	/// <summary>
	/// Designer for DividerPanel.
	/// </summary>
	public class DividerPanelDesigner:ScrollableControlDesigner
	{
		public DividerPanelDesigner()
		{
		}
		/// <summary>
		/// Hides BorderStyle from the designer's property list; the base filter is not called, so
		/// only this removal applies.
		/// </summary>
		protected override void PreFilterProperties(IDictionary properties)
		{
			properties.Remove("BorderStyle");
		}
	}
}
