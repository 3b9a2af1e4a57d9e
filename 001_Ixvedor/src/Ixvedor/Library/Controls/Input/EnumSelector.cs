/*
 * A user control that pairs a label with a combo box listing every member of an enum type. Setting
 * SelectedValue fills the list from that value's type and selects the value. The label is resized
 * to its text whenever the text or the control's size changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixvedor.Library.Controls.Input
{
	/// <summary>
	/// Control to select from an enum.
	/// </summary>
	public class EnumSelector:UserControl
	{
		private ComboBox enumComboBox;
		private Label enumLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public EnumSelector()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public string LabelText
		{
			get
			{
				return enumLabel.Text;
			}
			set
			{
				enumLabel.Text=value;
				ScaleControls();
			}
		}
		public Enum SelectedValue
		{
			get
			{
				return (Enum)enumComboBox.SelectedItem;
			}
			set
			{
				// The list is cleared first, so a null value leaves the list empty and the getter
				// then returns null.
				enumComboBox.Items.Clear();
				if(value!=null)
				{
					foreach(Enum enumValue in Enum.GetValues(value.GetType()))
					{
						enumComboBox.Items.Add(enumValue);
					}
					enumComboBox.SelectedItem=value;
				}
			}
		}

		private void ScaleControls()
		{
			// The label takes its preferred width and the combo box gets the rest of the width.
			// For example, a width of 176 with a 64-pixel label leaves 112.
			enumLabel.Size=new Size(enumLabel.PreferredWidth,enumComboBox.Height);
			enumComboBox.Location=new Point(enumLabel.PreferredWidth,0);
			enumComboBox.Size=new Size(Width-enumLabel.Width,enumComboBox.Height);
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
            this.enumComboBox = new System.Windows.Forms.ComboBox();
            this.enumLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // enumComboBox
            // 
            this.enumComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.enumComboBox.Location = new System.Drawing.Point(64, 0);
            this.enumComboBox.Name = "enumComboBox";
            this.enumComboBox.Size = new System.Drawing.Size(112, 21);
            this.enumComboBox.TabIndex = 7;
            // 
            // enumLabel
            // 
            this.enumLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.enumLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.enumLabel.Location = new System.Drawing.Point(0, 0);
            this.enumLabel.Name = "enumLabel";
            this.enumLabel.Size = new System.Drawing.Size(64, 20);
            this.enumLabel.TabIndex = 6;
            this.enumLabel.Text = "Enum";
            this.enumLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // EnumSelector
            // 
            this.Controls.Add(this.enumComboBox);
            this.Controls.Add(this.enumLabel);
            this.Name = "EnumSelector";
            this.Size = new System.Drawing.Size(176, 20);
            this.SizeChanged += new System.EventHandler(this.EnumSelector_SizeChanged);
            this.ResumeLayout(false);
        }
		#endregion

		private void EnumSelector_SizeChanged(object sender, System.EventArgs e)
		{
			ScaleControls();
		}
	}
}
