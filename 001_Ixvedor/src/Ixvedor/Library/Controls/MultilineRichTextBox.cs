/*
 * A rich text box that reports a height tall enough to show every line of its text.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices.APIs;

namespace Ixvedor.Library.Controls
{
	public class MultilineRichTextBox:RichTextBox
	{
		public MultilineRichTextBox()
		{
		}

		public int PreferredHeight
		{
			get
			{
				const int EM_GETLINECOUNT=186;
				int lineCount=APIsUser32.SendMessage(Handle,EM_GETLINECOUNT,0,0);
				// The base height plus 4 covers the first line, and each further line adds one
				// font height. For example, 3 lines add 2 font heights.
				int height=base.PreferredHeight+4;
				if(lineCount>1)
				{
					height+=Font.Height*(lineCount-1);
				}
				return height;
			}
		}

	}
}
