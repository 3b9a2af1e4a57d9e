namespace Ixvedor.Library.Controls
{
	using System;
	using System.Text;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A LinkLabel with a scrollbar and a limited amount of lines (max. 31!) visible 
	/// using the remaining lines as a scrollable queue. The
	/// <see cref="T:Ixvedor.Library.Controls.ScrollableLinkLabel.LinkLabelText"/> class encapsulates link text and name
	/// </summary>
	/// <seealso cref="T:Ixvedor.Library.Controls.InternalLinkLabel"/>
	public class ScrollableLinkLabel : UserControl
	{
		/// <summary>Encapsulates the text and name of a link.</summary>
		public class LinkLabelText
		{
			/// <summary><see cref="T:System.String"/> representation of the text to display.</summary>
			public string Text;
			/// <summary><see cref="T:System.String"/> name of a link.</summary>
			public string Name;
			/// <summary>Constructs a new link text given text and name arguments.</summary>
			/// <param name="text">The text of the text to display.</param>
			/// <param name="name">The name of the text.</param>
			public LinkLabelText(string text, string name)
			{
				Text = text;
				Name = name;
			}
		}

		/// <summary>
		///  Represents the method that will be called upon clicking on a link in a
		///  <see cref="T:Ixvedor.Library.Controls.ScrollableLinkLabel"/>.
		/// </summary>
		public delegate void LinkClicked(object sender, LinkLabelText text);

		/// <summary>Event handler called upon clicking on a link in this label.</summary>
		public LinkClicked LinkClickedHandler;

		/// <summary>
		/// textList holds every line added. textShown holds only the window of at most MAX_ROWS
		/// lines starting at scrollValue.
		/// </summary>
		private ArrayList textList = new ArrayList();
		private ArrayList textShown = new ArrayList();
		private InternalLinkLabel label;
		private VScrollBar scrollBar;
		private int scrollValue = 0;
		/// <summary>
		/// MAX_ROWS stays 0 until first computed, either on the first AddText or on a font or label
		/// resize.
		/// </summary>
		private int MAX_ROWS;

		private System.ComponentModel.Container components = null;
		private int scrollSpacing;
		private int scrollDifference;

		/// <summary>Constructs a new <see cref="T:Ixvedor.Library.Controls.ScrollableLinkLabel"/>.</summary>
		public ScrollableLinkLabel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Appends a <see cref="T:Ixvedor.Library.Controls.ScrollableLinkLabel.LinkLabelText"/> as a new line
		/// at the end of the <see cref="T:Ixvedor.Library.Controls.ScrollableLinkLabel"/>.
		/// If all lines are visible when adding the text, autoscrolling is performed.
		/// </summary>
		/// <param name="text">The <see cref="T:Ixvedor.Library.Controls.ScrollableLinkLabel.LinkLabelText" /> to add to this label.</param>
		/// <returns>Nothing</returns>
		public void AddText(LinkLabelText text)
		{
			if (MAX_ROWS == 0)
			{
				ComputeMaxRows();
			}
			textList.Add(text);
			// The scrollbar range spans line indexes, but Maximum is kept at least 1. With one
			// line it is 1, not 0.
			scrollBar.Maximum = textList.Count - 1;
			if (scrollBar.Maximum < 1)
			{
				scrollBar.Maximum = 1;
			}
			// Moves to the end for each new line, so the window keeps showing the latest lines.
			// Example: with 10 lines and MAX_ROWS 4, Value is 9 and the window starts at line 6.
			scrollBar.Value = scrollBar.Maximum;
			scrollValue = scrollBar.Value - MAX_ROWS + 1;
			if (scrollValue < 0)
			{
				scrollValue = 0;
			}

			Scroll();
		}

		/// <summary>Removes all its lines and resets the label.</summary>
		/// <returns>Nothing</returns>
		public void ClearText()
		{
			textList.Clear();
			textShown.Clear();
			scrollValue = 0;
			// Value is reset before Maximum. Value may not leave the scrollbar's range.
			scrollBar.Value = 0;
			scrollBar.Maximum = 1;
			RefreshText();
		}

		/// <summary>Gets the inner control.</summary>
		/// <value>Type <see cref="T:System.Windows.Forms.LinkLabel"/>, readonly.</value>
		public LinkLabel Label
		{
			get {return label;}
		}

		/// <summary>Gets/sets the disabled link color.</summary>
		/// <value>Type <see cref="T:System.Drawing.Color"/>.</value>
		public override Color ForeColor
		{
			get {return label.DisabledLinkColor;}
			set {label.DisabledLinkColor = value;}
		}

		/// <summary>Gets/sets the background color.</summary>
		/// <value>Type <see cref="T:System.Drawing.Color"/>.</value>
		public override Color BackColor
		{
			set {label.BackColor = value; base.BackColor = value;}
		}

		/// <summary>Gets/sets the font of the label and performs a refresh.</summary>
		/// <value>Type <see cref="T:System.Drawing.Font"/>.</value>
		public override Font Font
		{
			set
			{
				label.Font = value;
				ComputeMaxRows();
			}
		}

		/// <summary>
		///  Gets/sets the location that marks the end of the label and the
		///  beginning of the scrollbar.
		/// </summary>
		public int ScrollSpacing
		{
			get{ return scrollSpacing;}
			set
			{
				scrollSpacing = value;
				// The label ends scrollSpacing pixels left of the scrollbar. It is inset by
				// scrollDifference at the top and at the bottom.
				Label.Size = new Size(scrollBar.Location.X - scrollSpacing, this.Height - 2*scrollDifference);
				Label.Location = new Point(0, scrollDifference);
			}
		}

		/// <summary>
		///  Gets/sets the vertical offset that is used to move the label within
		///  its parent.
		/// </summary>
		public int ScrollDifference
		{
			get{ return scrollDifference;}
			set
			{
				scrollDifference = value;
				Label.Size = new Size(scrollBar.Location.X - scrollSpacing, this.Height - 2*scrollDifference);
				Label.Location = new Point(0, scrollDifference);
			}
		}

		#region Component Designer generated code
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

		#region Designer Controlled Code *DO NOT MODIFY THIS CODE*
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// Constructor stuff
			//
			this.components = new System.ComponentModel.Container();
			this.label = new Ixvedor.Library.Controls.InternalLinkLabel();
			this.scrollBar = new System.Windows.Forms.VScrollBar();
			this.SuspendLayout();

			//
			// label
			//
			this.label.BackColor = System.Drawing.Color.Transparent;
			this.label.DisabledLinkColor = System.Drawing.Color.Blue;
			this.label.Dock = System.Windows.Forms.DockStyle.None;
			this.Label.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.label.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
			this.label.Location = new System.Drawing.Point(0, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(250, 122);
			this.label.TabIndex = 0;
			this.label.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label_MouseUp);
			this.label.Resize += new System.EventHandler(this.label_Resize);

			//
			// scrollBar
			//
			this.scrollBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.scrollBar.Location = new System.Drawing.Point(290, 0);
			this.scrollBar.Name = "scrollBar";
			this.scrollBar.Size = new System.Drawing.Size(20, 130);
			this.scrollBar.TabIndex = 0;
			this.scrollBar.SmallChange = 1;
			this.scrollBar.LargeChange = 5;
			this.scrollBar.Scroll += new ScrollEventHandler(this.scrollBar_Scroll);

			//
			// ScrollableLinkLabel
			//
			this.Controls.Add(this.label);
			this.Controls.Add(this.scrollBar);
			this.Name = "ScrollableLinkLabel";
			this.Size = new System.Drawing.Size(310, 130);
			this.ResumeLayout(false);

			components.Add(this.label);
			components.Add(this.scrollBar);
		}
		#endregion
		#endregion

		#region Control handling
		private void RefreshText()
		{
			label.Links.Clear();
			StringBuilder sb = new StringBuilder("");
			// A LinkLabel takes at most 31 links, and each shown line is one link. A window larger
			// than 31 lines throws here.
			if (textShown.Count > 31)
			{
				throw new ApplicationException("LinkLabel does not allow more than 31 links.");
			}

			int start;
			foreach (LinkLabelText text in textShown)
			{
				start = sb.Length;
				// Each link covers only the line text, not the line break, so clicking between
				// lines hits no link.
				sb.Append(text.Text + "\r\n");
				label.Links.Add(start, text.Text.Length, text);
			}
			// Need to do this after links repopulating for some reason:
			foreach (LinkLabel.Link link in label.Links)
			{
				// All links are disabled so that they show in DisabledLinkColor, which ForeColor
				// sets. Clicks are caught through MouseUp and hit-testing rather than through
				// LinkClicked.
				link.Enabled = false;
			}
			label.Text = sb.ToString();
		}

		private void scrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			// A negative scroll position is treated as 0.
			scrollValue = e.NewValue >= 0 ? e.NewValue : 0;
			Scroll();
		}

		private void Scroll()
		{
			textShown.Clear();
			scrollBar.Value = scrollValue;
			for (int i = scrollValue; (i < scrollValue + MAX_ROWS) && (i < textList.Count); i++)
			{
				textShown.Add(textList[i]);
			}
			RefreshText();
		}

		private void ComputeMaxRows()
		{
			// The number of rows is the control height over one line height, rounded to the
			// nearest whole number. Example: height 130 and line height 13 give 10 rows.
			MAX_ROWS = Convert.ToInt32((double)this.Height/(double)label.PreferredHeight);
			// A page-sized scroll step then moves by exactly one window of lines.
			scrollBar.LargeChange = MAX_ROWS;
		}

		private void label_MouseUp(object sender, MouseEventArgs e)
		{
			LinkLabel.Link link = label.LinkAt(e.X, e.Y);
			// Only links built by RefreshText carry a LinkLabelText in LinkData. Any other hit is
			// ignored.
			if (LinkClickedHandler != null && link != null && link.LinkData != null)
			{
				LinkClickedHandler(this, (LinkLabelText) link.LinkData);
			}
		}

		private void label_Resize(object sender, EventArgs e)
		{
			ComputeMaxRows();
		}
		#endregion
	}

	/// <summary>
	/// LinkLabel with peek functionality into private members.
	/// </summary>
	/// <seealso cref="T:Ixvedor.Library.Controls.ScrollableLinkLabel"/>
	internal class InternalLinkLabel : LinkLabel
	{
		/// <summary>Simple constructor, performs no initialization.</summary>
		public InternalLinkLabel()
		{}

		/// <summary>Peeks for the link at the given coordinates.</summary>
		/// <param name="x"><see cref="T:System.Int32"/> x coordinate.</param>
		/// <param name="y"><see cref="T:System.Int32"/> y coordinate.</param>
		/// <returns><see name="Link"/> found, otherwise <c>null</c>.</returns>
		/// <snippet id="LinkLabelMouseUp"/>
		internal LinkLabel.Link LinkAt(int x, int y)
		{
			// Exposes the protected hit test of LinkLabel to ScrollableLinkLabel.
			return PointInLink(x, y);
		}
	}
}
