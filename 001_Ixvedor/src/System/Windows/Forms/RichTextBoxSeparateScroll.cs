namespace System.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.APIs;

	/// <summary>
	/// Implementation of RichTextBox that doesn't autmatically scroll.
	/// </summary>
	public class RichTextBoxSeparateScroll : Panel
	{
		private System.ComponentModel.IContainer components;

		//=================================================================
		// Control storage
		//
		private RichTextBox rtfControl;
		private SmoothVScrollBar vsbControl;

		// Conseptual variables
		//
		private int vsbValue;
		private int visibleLines;

		// Drawing variables
		//
		private int scrollSpacing;
		private int scrollDifference;

		/// <summary>[DllImport("user32.dll")] GetScrollPos</summary>
		[DllImport("user32.dll")]
		public static extern int GetScrollPos(IntPtr hWnd, int nBar);

		/// <summary>Performs cleanup specific to this class.</summary>
		/// <param name="disposing">If full disposal is requested.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// Constructor stuff
			//
			this.rtfControl = new System.Windows.Forms.RichTextBox();
			this.vsbControl = new System.Windows.Forms.SmoothVScrollBar();
			this.SuspendLayout();

			//
			// rtfControl
			//
			this.rtfControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtfControl.Location = new System.Drawing.Point(0, 0);
			this.rtfControl.Name = "rtfControl";
			this.rtfControl.ReadOnly = true;
			this.rtfControl.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.rtfControl.Size = new System.Drawing.Size(380, 200);
			this.rtfControl.TabIndex = 0;
			this.rtfControl.Text = "";
			// 
			// vsbControl
			// 
			this.vsbControl.LargeChange = 2;
			this.vsbControl.Location = new System.Drawing.Point(380, 0);
			this.vsbControl.Name = "vsbControl";
			this.vsbControl.Size = new System.Drawing.Size(20, 200);
			this.vsbControl.TabIndex = 1;
			
			//
			// add controls
			//
			this.Controls.Add(this.vsbControl);
			this.Controls.Add(this.rtfControl);
			this.Size = new System.Drawing.Size(400, 200);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>Constructs a new <see cref="T:System.Windows.Forms.RichTextBoxSeparateScroll"/>.</summary>
		public RichTextBoxSeparateScroll()
		{
			InitializeComponent();
			vsbControl.ValueChanged += new EventHandler(OnScrollValueChanged);
			// The box always holds at least one line break, so AddText can select the last
			// character even when the box is empty.
			rtfControl.Text = "\n";
			vsbControl.Minimum = 0;
			vsbControl.Maximum = 0;
			vsbValue = vsbControl.Value;
			// The starting line count from the designer size. FitLayout later recomputes it, minus
			// one line.
			visibleLines = rtfControl.Height / rtfControl.PreferredHeight;
		}

		#region Window messaging
		/// <summary>Handles scrolling support in Win32 form.</summary>
		/// <param name="msg">The <see cref="T:System.Windows.Forms.Message">Message</see> to respond to.</param>
		/// <returns>Nothing</returns>
		protected override void WndProc(ref Message msg)
		{
			switch (msg.Msg)
			{
				case APIsUser32.WM_VSCROLL:
				{
					try
					{
						// Position 0 of the scroll bar control means no special handling; the
						// message still goes on to the base handler.
						if (GetScrollPos(vsbControl.Handle, APIsMacros.SB_CTL) == 0)
						{
						}
						else if(((int)msg.WParam & 0xFFFF) == APIsMacros.SB_THUMBTRACK)
						{
							APIsStructs.SCROLLINFO scrollInfo = new APIsStructs.SCROLLINFO();
							scrollInfo.cbSize = (uint)Marshal.SizeOf(scrollInfo);
							scrollInfo.fMask = (uint)(APIsUser32.SIF_POS | APIsUser32.SIF_PAGE | APIsUser32.SIF_TRACKPOS | APIsUser32.SIF_RANGE);
							APIsUser32.GetScrollInfo(
								vsbControl.Handle,
								APIsMacros.SB_CTL,
								ref scrollInfo);
							vsbControl.Value = scrollInfo.nTrackPos;
						}
					}
					catch (Exception)
					{}
					break;
				}
			}
			base.WndProc (ref msg);
		}
		
		#endregion

		/// <summary>Handles scroll value changes for this control.</summary>
		/// <returns>Nothing</returns>
		private void OnScrollValueChanged(object sender, EventArgs e)
		{
			// The scrollbar value marks the bottom line, so the window starts visibleLines above
			// it. Example: with value 30 and 10 visible lines, lines 20 to 30 are shown.
			int first_line = vsbControl.Value - visibleLines;
			if (first_line < 0)
			{
				first_line = 0;
			}
			int last_line = first_line + visibleLines;
			if (last_line >= rtfControl.Lines.Length)
			{
				last_line = rtfControl.Lines.Length - 1;
			}
			if (first_line < last_line)
			{
				int first_char_index = rtfControl.GetFirstCharIndexFromLine(first_line);
				int last_char_index = rtfControl.GetFirstCharIndexFromLine(last_line);
				// The selection runs from the first shown line up to the start of the last one.
				rtfControl.Select(first_char_index, last_char_index - first_char_index);
				// Scrolling the selection into view moves the text. The selection is then
				// collapsed so that no highlight remains.
				rtfControl.ScrollToCaret();
				rtfControl.Select(first_char_index, 0);
			}
		}


		/// <summary>Gets/sets the foregroundcolor of the system.</summary>
		/// <value>Type <see cref="T:System.Drawing.Color"/></value>
		public override Color ForeColor
		{
			get{ return rtfControl.ForeColor; }
			set{ rtfControl.SelectionColor = rtfControl.ForeColor = value; }
		}

		/// <summary>Gets/sets the background color of the system.</summary>
		/// <value>Type <see cref="T:System.Drawing.Color"/></value>
		public override Color BackColor
		{
			get{ return rtfControl.BackColor; }
			set{ rtfControl.SelectionBackColor = rtfControl.BackColor = value; }
		}

		/// <summary>
		/// Appends text to the text box.
		/// </summary>
		/// <param name="text">text.</param>
		/// <param name="color">color.</param>
		/// <returns>Nothing.</returns>
		public void AddText(string text, Color color)
		{
			// Puts the caret before the trailing line break, so new text goes in front of it.
			// Regular style and the given color then apply only to the new text.
			rtfControl.Select(rtfControl.Text.Length-1, 0);
			Font f = rtfControl.SelectionFont;
			rtfControl.SelectionFont = new Font(f.FontFamily, f.Size, FontStyle.Regular);
			rtfControl.SelectionColor = color;
			// The appended "\n" ends the new line; the trailing line break stays for the next call.
			rtfControl.SelectedText = text + "\n";
			rtfControl.Update();
			// Moves to the end so the newest line is in view.
			rtfControl.Select(rtfControl.Text.Length-1, 0);
			rtfControl.ScrollToCaret();
			AdjustScroll();
		}

		/// <summary>
		/// Clears all text in the text box.
		/// </summary>
		/// <returns>Nothing.</returns>
		public void ClearText()
		{
			rtfControl.Text = "\n";
			AdjustScroll();
		}


		/// <summary>Readjust the scrollbar relative to the textbox's contents.</summary>
		/// <returns>Nothing</returns>
		private void AdjustScroll()
		{
			// The minimum is one less than a screenful, so the lowest value still shows the first
			// lines. The value is set to the maximum to follow the newest line.
			vsbControl.Minimum = visibleLines - 1;
			vsbControl.Maximum = rtfControl.Lines.Length;
			vsbControl.Value = vsbControl.Maximum;
			vsbControl.Update();
		}

		/// <summary>
		///  Gets/sets the location that marks the end of the label and the
		///  beginning of the scrollbar.
		/// </summary>
		public int ScrollSpacing
		{
			get{ return scrollSpacing;}
			set{ scrollSpacing = value; }
		}

		/// <summary>
		///  Gets/sets the vertical offset that is used to move the label within
		///  its parent.
		/// </summary>
		public int ScrollDifference
		{
			get{ return scrollDifference;}
			set{ scrollDifference = value; }
		}

		#region Automatic layout adjustments
		/// <summary>
		/// Rearranges the components according to their
		/// settings.
		/// <seealso cref="RichTextBoxSeparateScroll.ScrollSpacing"/>
		/// <seealso cref="RichTextBoxSeparateScroll.ScrollDifference"/>
		/// </summary>
		/// <returns>Nothing</returns>
		private void FitLayout()
		{
			vsbControl.Location = new Point(this.Width - vsbControl.Width, 0);
			vsbControl.Size = new Size(vsbControl.Width, this.Height);
			rtfControl.Location = new Point(0, scrollDifference);
			rtfControl.Size = new Size(this.ClientSize.Width  - vsbControl.Width - scrollSpacing, this.ClientSize.Height - 2*scrollDifference);
			// One line is kept in reserve, unlike the count in the constructor. This changes the
			// window used in OnScrollValueChanged and the minimum in AdjustScroll.
			visibleLines = rtfControl.Height / rtfControl.PreferredHeight - 1;
		}

		/// <summary>
		///  Performs the fitting to the control's layout if its size is about to be
		///  changed.
		/// </summary>
		/// <returns>Nothing</returns>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			// Layout only follows size changes. Setting ScrollSpacing or ScrollDifference takes
			// effect at the next resize.
			FitLayout();
		}
		#endregion
	}
}
