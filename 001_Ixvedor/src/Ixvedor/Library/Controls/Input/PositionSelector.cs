/*
 * Lets the user enter a point with two numeric spinners in a captioned group box. SelectedPoint
 * converts the spinner values to and from a Point, and LabelText reads and writes the group box
 * caption. Both need the child controls that InitializeComponent builds in the constructor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ixvedor.Library.Controls.Input
{
	/// <summary>
	/// Lets the user pick an X/Y position.
	/// </summary>
	public class PositionSelector : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// InitializeComponent must run first: until it does, the spinner and group box fields are
		/// null and every property would throw.
		/// </summary>
		public PositionSelector()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		private System.Windows.Forms.NumericUpDown yNumeric;
		private System.Windows.Forms.Label yLabel;
		private System.Windows.Forms.NumericUpDown xNumeric;
		private System.Windows.Forms.Label xLabel;
		private System.Windows.Forms.GroupBox positionGroup;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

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


		/// <summary>
		/// Gets or sets the point that is selected
		/// </summary>		
		public Point SelectedPoint {
			get {
				// Convert.ToInt32 turns each spinner's decimal value into an int, e.g. X 12 and Y
				// -5 give Point(12, -5).
				return new Point(Convert.ToInt32(xNumeric.Value), Convert.ToInt32(yNumeric.Value));
			}
			set {
				// NumericUpDown throws ArgumentOutOfRangeException when X or Y is outside the
				// Minimum and Maximum set in InitializeComponent.
				xNumeric.Value = value.X;
				yNumeric.Value = value.Y;
			}
		}

		/// <summary>
		/// Text that appears as a group label
		/// </summary>
		public string LabelText 
		{ 
			get { 
				return positionGroup.Text; 
			}
			set { 
				positionGroup.Text = value; 
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.yNumeric = new System.Windows.Forms.NumericUpDown();
			this.yLabel = new System.Windows.Forms.Label();
			this.xNumeric = new System.Windows.Forms.NumericUpDown();
			this.xLabel = new System.Windows.Forms.Label();
			this.positionGroup = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.yNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.xNumeric)).BeginInit();
			this.positionGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// yNumeric
			// 
			this.yNumeric.Location = new System.Drawing.Point(72, 40);
			this.yNumeric.Maximum = new System.Decimal(new int[] {
																	 2048,
																	 0,
																	 0,
																	 0});
			this.yNumeric.Name = "yNumeric";
			this.yNumeric.Size = new System.Drawing.Size(72, 20);
			this.yNumeric.TabIndex = 13;
			this.yNumeric.Minimum = new System.Decimal(new int[] {
																	 1024,
																	 0,
																	 0,
																	 -2147483648});
			// 
			// yLabel
			// 
			this.yLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.yLabel.Location = new System.Drawing.Point(8, 40);
			this.yLabel.Name = "yLabel";
			this.yLabel.Size = new System.Drawing.Size(64, 20);
			this.yLabel.TabIndex = 12;
			this.yLabel.Text = "Y";
			this.yLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// xNumeric
			// 
			this.xNumeric.Location = new System.Drawing.Point(72, 16);
			this.xNumeric.Maximum = new System.Decimal(new int[] {
																	 2048,
																	 0,
																	 0,
																	 0});
			this.xNumeric.Minimum = new System.Decimal(new int[] {
																	 1024,
																	 0,
																	 0,
																	 -2147483648});
			this.xNumeric.Name = "xNumeric";
			this.xNumeric.Size = new System.Drawing.Size(72, 20);
			this.xNumeric.TabIndex = 11;
			// 
			// xLabel
			// 
			this.xLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.xLabel.Location = new System.Drawing.Point(8, 16);
			this.xLabel.Name = "xLabel";
			this.xLabel.Size = new System.Drawing.Size(64, 20);
			this.xLabel.TabIndex = 10;
			this.xLabel.Text = "X";
			this.xLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// positionGroup
			// 
			this.positionGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.yNumeric,
																						this.yLabel,
																						this.xNumeric,
																						this.xLabel});
			this.positionGroup.Location = new System.Drawing.Point(0, 0);
			this.positionGroup.Name = "positionGroup";
			this.positionGroup.Size = new System.Drawing.Size(151, 69);
			this.positionGroup.TabIndex = 14;
			this.positionGroup.TabStop = false;
			this.positionGroup.Text = " Position ";
			// 
			// PositionSelector
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.positionGroup});
			this.Name = "PositionSelector";
			this.Size = new System.Drawing.Size(151, 69);
			((System.ComponentModel.ISupportInitialize)(this.yNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.xNumeric)).EndInit();
			this.positionGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
