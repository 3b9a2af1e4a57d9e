namespace System.Windows.Forms
	{
	/// <summary>
	/// The vertical scroll bar of RichTextBoxSeparateScroll; it uses only what a VScrollBar has.
	/// </summary>
	public class SmoothVScrollBar : VScrollBar
		{
		}
	}
