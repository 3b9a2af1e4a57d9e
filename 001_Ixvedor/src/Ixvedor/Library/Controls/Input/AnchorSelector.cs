/*
 * A user control that lets the user pick an AnchorStyles value with four toggle-button check boxes
 * in a group box, one per edge. SelectedAnchor converts between the flag enum and the check states
 * in both directions.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixvedor.Library.Controls.Input
{
	/// <summary>
	/// Control to select an anchor style for a control.
	/// </summary>
	public class AnchorSelector:UserControl
	{
		private CheckBox topCheck;
		private CheckBox bottomCheck;
		private CheckBox rightCheck;
		private CheckBox leftCheck;
		private GroupBox anchorGroup;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public AnchorSelector()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public AnchorStyles SelectedAnchor
		{
			get
			{
				// Starts from None and adds one flag for each checked box. For example, Top and
				// Left checked gives Top|Left, and nothing checked gives None.
				AnchorStyles anchorStyle=AnchorStyles.None;
				if(topCheck.Checked)
				{
					anchorStyle|=AnchorStyles.Top;
				}
				if(bottomCheck.Checked)
				{
					anchorStyle|=AnchorStyles.Bottom;
				}
				if(leftCheck.Checked)
				{
					anchorStyle|=AnchorStyles.Left;
				}
				if(rightCheck.Checked)
				{
					anchorStyle|=AnchorStyles.Right;
				}
				return anchorStyle;
			}
			set
			{
				// Each box is set only from its own bit, so every box is overwritten on each set.
				// Bits other than the four edges are ignored.
				topCheck.Checked=((value&AnchorStyles.Top)!=0);
				bottomCheck.Checked=((value&AnchorStyles.Bottom)!=0);
				leftCheck.Checked=((value&AnchorStyles.Left)!=0);
				rightCheck.Checked=((value&AnchorStyles.Right)!=0);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows.Forms Designer generated code

		private void InitializeComponent()
		{
            this.topCheck = new System.Windows.Forms.CheckBox();
            this.bottomCheck = new System.Windows.Forms.CheckBox();
            this.rightCheck = new System.Windows.Forms.CheckBox();
            this.leftCheck = new System.Windows.Forms.CheckBox();
            this.anchorGroup = new System.Windows.Forms.GroupBox();
            this.anchorGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // topCheck
            // 
            this.topCheck.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.topCheck.Appearance = System.Windows.Forms.Appearance.Button;
            this.topCheck.Location = new System.Drawing.Point(8, 16);
            this.topCheck.Name = "topCheck";
            this.topCheck.Size = new System.Drawing.Size(96, 18);
            this.topCheck.TabIndex = 0;
            this.topCheck.Text = "Top";
            this.topCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // bottomCheck
            // 
            this.bottomCheck.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bottomCheck.Appearance = System.Windows.Forms.Appearance.Button;
            this.bottomCheck.Location = new System.Drawing.Point(8, 64);
            this.bottomCheck.Name = "bottomCheck";
            this.bottomCheck.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bottomCheck.Size = new System.Drawing.Size(96, 18);
            this.bottomCheck.TabIndex = 1;
            this.bottomCheck.Text = "Bottom";
            this.bottomCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // rightCheck
            // 
            this.rightCheck.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rightCheck.Appearance = System.Windows.Forms.Appearance.Button;
            this.rightCheck.Location = new System.Drawing.Point(56, 32);
            this.rightCheck.Name = "rightCheck";
            this.rightCheck.Size = new System.Drawing.Size(48, 32);
            this.rightCheck.TabIndex = 2;
            this.rightCheck.Text = "Right";
            this.rightCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // leftCheck
            // 
            this.leftCheck.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.leftCheck.Appearance = System.Windows.Forms.Appearance.Button;
            this.leftCheck.Location = new System.Drawing.Point(8, 32);
            this.leftCheck.Name = "leftCheck";
            this.leftCheck.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.leftCheck.Size = new System.Drawing.Size(48, 32);
            this.leftCheck.TabIndex = 3;
            this.leftCheck.Text = "Left";
            this.leftCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // anchorGroup
            // 
            this.anchorGroup.Controls.Add(this.topCheck);
            this.anchorGroup.Controls.Add(this.leftCheck);
            this.anchorGroup.Controls.Add(this.rightCheck);
            this.anchorGroup.Controls.Add(this.bottomCheck);
            this.anchorGroup.Location = new System.Drawing.Point(0, 0);
            this.anchorGroup.Name = "anchorGroup";
            this.anchorGroup.Size = new System.Drawing.Size(112, 88);
            this.anchorGroup.TabIndex = 4;
            this.anchorGroup.TabStop = false;
            this.anchorGroup.Text = " Anchor ";
            // 
            // AnchorSelector
            // 
            this.Controls.Add(this.anchorGroup);
            this.Name = "AnchorSelector";
            this.Size = new System.Drawing.Size(112, 88);
            this.anchorGroup.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
