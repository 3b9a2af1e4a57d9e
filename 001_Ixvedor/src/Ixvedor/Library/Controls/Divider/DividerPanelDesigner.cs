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
		/// Hides BorderStyle from the designer's property list, after the base filter.
		/// </summary>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			properties.Remove("BorderStyle");
		}
	}
}
