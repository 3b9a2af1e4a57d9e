using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Ixvedor.Library.Controls
{
	/// <summary>
	/// RoundedBorder
	/// </summary>
	public class RoundedBorder : UserControl
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Fills the area inside the rounded path. BackColor stays visible only in the corners
		/// outside it.
		/// </summary>
		private Color _innerBackColor = Color.White;

		private Color _borderColor = Color.Black;
		private int _borderWidth;

		private int _rounding;
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// RoundedBorder
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "RoundedBorder";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Default constructor.
		/// </summary>
		public RoundedBorder()
		{
			// The setters below do not call Invalidate, so changing them after the control is
			// shown takes effect only on the next repaint.
			InitializeComponent();

			// Set default border width
			BorderWidth = 2;
			Rounding = 5;
		}

		/// <summary>
		/// Chains to the default constructor so the border width of 2 and rounding of 5 are set
		/// before the colours.
		/// </summary>
		public RoundedBorder(Color back, Color border, Color innerBack, Color fore) : this()
		{
			this.BackColor = back;
			this.InnerBackColor = innerBack;
			this.BorderColor = border;
			this.ForeColor = fore;
		}

		/// <summary>
		/// Property for InnerBackColor
		/// </summary>
		public Color InnerBackColor
		{
			get
			{
				return _innerBackColor;
			}
			set
			{
				_innerBackColor = value;
			}
		}

		/// <summary>
		/// Color of the border
		/// </summary>
		public Color BorderColor
		{
			get
			{
				return _borderColor;
			}
			set
			{
				_borderColor = value;
			}
		}

		/// <summary>
		/// Width of the border
		/// </summary>
		public int BorderWidth
		{
			get
			{
				return _borderWidth;
			}
			set
			{
				_borderWidth = value;
			}
		}

		/// <summary>
		/// Radius of the rounded corners
		/// </summary>
		public int Rounding
		{
			get
			{
				return _rounding;
			}
			set
			{
				_rounding = value;
			}
		}

		/// <summary>
		/// Draw the control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Call the base OnPaint.
			base.OnPaint (e);

			// Find the center of the border.
			int borderSize = (int)System.Math.Ceiling(BorderWidth/2.0F);

			// Account for border
			int width = this.Width - (2 * borderSize);
			// The pen is centred on the path, so half its width is reserved on each side; e.g.
			// BorderWidth 3 gives borderSize 2.
			int height = this.Height - (2 * borderSize);

			// Find out the edge.
			int edge = System.Math.Min(height / 2, width / 2);
			// The radius is capped at half the smaller inner side so opposite arcs never overlap.
			// For example, a 100x20 control with border 2 gives inner size 98x18 and edge min(9,
			// 49, 5) = 5.
			edge = System.Math.Min(edge, _rounding);
			int diameter = edge * 2;

			// Define the path
			GraphicsPath path = new GraphicsPath();
			// Add the lines and arcs.
			path.AddLine(edge+borderSize, borderSize, width-edge+borderSize, borderSize);
			// The corners are added clockwise from the top right (sweeps start at 270, 0, 90 and
			// 180 degrees), and every point is shifted by borderSize.
			path.AddArc(width-diameter+borderSize, borderSize, diameter, diameter, 270, 90);
			path.AddLine(width+borderSize, edge+borderSize, width+borderSize, height-edge+borderSize);
			path.AddArc(width-diameter+borderSize,height-diameter+borderSize, diameter, diameter, 0, 90);
			path.AddLine(width-edge+borderSize, height+borderSize, edge+borderSize, height+borderSize);
			path.AddArc(borderSize, height-diameter+borderSize, diameter, diameter, 90, 90);
			path.AddLine(borderSize, height-edge+borderSize, borderSize, edge+borderSize);
			path.AddArc(borderSize, borderSize, diameter, diameter, 180, 90);
			path.CloseFigure();

			Pen borderPen = new Pen(this.BorderColor);
			borderPen.Width = this.BorderWidth;

			// Fill the inner area
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			// The fill is drawn first so the border stroke covers its edge.
			SolidBrush innerBrush = new SolidBrush(InnerBackColor);
			e.Graphics.FillPath(innerBrush, path);

			// Draw the border
			e.Graphics.DrawPath(borderPen, path);

			innerBrush.Dispose();
			borderPen.Dispose();
			path.Dispose();
		}

		/// <summary>
		/// Find the area inside the border that can be safely used for text/aligning other controls.
		/// </summary>
		public Rectangle UsableArea
		{
			get
			{
				// For BorderWidth 2 the flat inset is 3 and the rounded-side inset is 3 + Rounding
				// = 8.
				int flatBit = 1 + (int)System.Math.Ceiling(BorderWidth/2.0F) * 2;
				int horizontalBit = flatBit + Rounding;

				// The rounding inset goes on the longer dimension. A 200x40 control gives (8, 3,
				// 184, 34); a control smaller than twice the insets gets a negative width or
				// height.
				if(this.Width > this.Height)
				{
					return new Rectangle(horizontalBit, flatBit, this.Width - 2 * horizontalBit, this.Height - 2 * flatBit);
				}
				else
				{
					return new Rectangle(flatBit, horizontalBit, this.Width - 2 * flatBit, this.Height - 2 * horizontalBit);
				}
			}
		}
	}
}
