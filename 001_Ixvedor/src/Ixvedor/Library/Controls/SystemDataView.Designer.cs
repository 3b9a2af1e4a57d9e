namespace Ixvedor.Library.Controls
{
	partial class SystemDataView
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.theSplitContainer = new System.Windows.Forms.SplitContainer();
			this.theTreeView = new System.Windows.Forms.TreeView();
			this.theDataView = new System.Windows.Forms.RichTextBox();
			this.theSplitContainer.Panel1.SuspendLayout();
			this.theSplitContainer.Panel2.SuspendLayout();
			this.theSplitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// theSplitContainer
			// 
			this.theSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.theSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.theSplitContainer.Name = "theSplitContainer";
			// 
			// theSplitContainer.Panel1
			// 
			this.theSplitContainer.Panel1.Controls.Add(this.theTreeView);
			// 
			// theSplitContainer.Panel2
			// 
			this.theSplitContainer.Panel2.Controls.Add(this.theDataView);
			this.theSplitContainer.Size = new System.Drawing.Size(400, 300);
			this.theSplitContainer.SplitterDistance = 133;
			this.theSplitContainer.TabIndex = 0;
			// 
			// theTreeView
			// 
			this.theTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.theTreeView.Location = new System.Drawing.Point(3, 3);
			this.theTreeView.Name = "theTreeView";
			this.theTreeView.Size = new System.Drawing.Size(124, 294);
			this.theTreeView.TabIndex = 0;
			this.theTreeView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnTreeViewKeyPress);
			this.theTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.theTreeView_NodeMouseClick);
			// 
			// theDataView
			// 
			this.theDataView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.theDataView.BackColor = System.Drawing.Color.White;
			this.theDataView.Location = new System.Drawing.Point(3, 3);
			this.theDataView.Name = "theDataView";
			this.theDataView.ReadOnly = true;
			this.theDataView.Size = new System.Drawing.Size(254, 294);
			this.theDataView.TabIndex = 0;
			this.theDataView.Text = "";
			// 
			// SystemDataView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.theSplitContainer);
			this.Name = "SystemDataView";
			this.Size = new System.Drawing.Size(400, 300);
			this.theSplitContainer.Panel1.ResumeLayout(false);
			this.theSplitContainer.Panel2.ResumeLayout(false);
			this.theSplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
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

		private System.Windows.Forms.SplitContainer theSplitContainer;
		private System.Windows.Forms.TreeView theTreeView;
		private System.Windows.Forms.RichTextBox theDataView;
	}
}
