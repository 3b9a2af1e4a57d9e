// Stand-in for System.Runtime.InteropServices.APIs (APIsUser32, APIsMacros, APIsStructs), the Win32
// declarations. Mono has no user32.dll, so the calls are answered from the control behind the handle.
using System.Windows.Forms;

namespace System.Runtime.InteropServices.APIs
{
	public class APIsUser32
	{
		public const int WM_VSCROLL = 0x115;
		public const int EM_GETLINECOUNT = 0xBA;
		public const int SIF_RANGE = 0x1, SIF_PAGE = 0x2, SIF_POS = 0x4, SIF_TRACKPOS = 0x10;

		/// <summary>EM_GETLINECOUNT: the shown lines of a text box, wrapped lines counted, at least 1.</summary>
		public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
		{
			TextBoxBase box = Control.FromHandle(hWnd) as TextBoxBase;
			if (msg == EM_GETLINECOUNT && box != null)
				return box.GetLineFromCharIndex(box.TextLength) + 1;
			return 0;
		}

		/// <summary>SB_CTL: range, page and positions of the scroll bar control behind the handle.</summary>
		public static bool GetScrollInfo(IntPtr hWnd, int fnBar, ref APIsStructs.SCROLLINFO si)
		{
			ScrollBar bar = Control.FromHandle(hWnd) as ScrollBar;
			if (fnBar != APIsMacros.SB_CTL || bar == null)
				return false;
			si.nMin = bar.Minimum;
			si.nMax = bar.Maximum;
			si.nPage = (uint)bar.LargeChange;
			si.nPos = si.nTrackPos = bar.Value;
			return true;
		}
	}

	public class APIsMacros
	{
		public const int SB_CTL = 2;
		public const int SB_THUMBTRACK = 5;
	}

	public class APIsStructs
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct SCROLLINFO
		{
			public uint cbSize;
			public uint fMask;
			public int nMin;
			public int nMax;
			public uint nPage;
			public int nPos;
			public int nTrackPos;
		}
	}
}
