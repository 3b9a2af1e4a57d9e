using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixvedor.Library.Controls.Divider
{
	/// <summary>
	/// A Panel that draws an etched divider line along its BorderSide.
	/// </summary>
	[Designer(typeof(DividerPanelDesigner))]
	public class DividerPanel:Panel
	{
		private Border3DSide borderSide = Border3DSide.Bottom;

		public Border3DSide BorderSide
		{
			get { return borderSide; }
			set { borderSide = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Etched, borderSide);
		}
	}
}
