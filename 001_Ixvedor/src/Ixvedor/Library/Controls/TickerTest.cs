namespace Ixvedor.Library.Controls
{
	using System;
	using System.Drawing;
	using System.Reflection;
	using System.Threading;
	using System.Windows.Forms;
	using NUnit.Framework;

	[TestFixture]
	public class TickerTest
	{
		private Form form;
		private Ticker ticker;

		[SetUp] public void Show()
		{
			form = new Form();
			ticker = new Ticker();
			ticker.Size = new Size(100, 20);
			form.Controls.Add(ticker);
			form.Show();
		}

		[TearDown] public void Close()
		{
			form.Dispose();
		}

		private void Pointer(string on)
		{
			typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ticker.RTF, new object[] { EventArgs.Empty });
		}

		/// <summary>Runs the message loop until the box is at x, or fails after 10 s.</summary>
		private void WaitFor(int x)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (ticker.RTF.Left != x && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(5);
			}
			Assert.AreEqual(x, ticker.RTF.Left);
		}

		/// <summary>Wide text moves left to its end and back while the pointer is over it, and goes back to the start when it leaves.</summary>
		[Test] public void ScrollsWideText()
		{
			ticker.RTF.Text = "A ticker text wider than the control";
			int end = ticker.Width - ticker.RTF.Width;
			Assert.Less(end, 0);
			Pointer("OnMouseEnter");
			WaitFor(end);
			WaitFor(0);
			WaitFor(-4);
			Pointer("OnMouseLeave");
			Assert.AreEqual(0, ticker.RTF.Left);
			Thread.Sleep(200);
			Application.DoEvents();
			Assert.AreEqual(0, ticker.RTF.Left);
		}

		/// <summary>Disposing the form while the text scrolls stops the ticker's timer.</summary>
		[Test] public void DisposeStopsTimer()
		{
			ticker.RTF.Text = "A ticker text wider than the control";
			Pointer("OnMouseEnter");
			form.Dispose();
			System.Windows.Forms.Timer t = (System.Windows.Forms.Timer)typeof(Ticker).GetField("_tickTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ticker);
			Assert.IsFalse(t.Enabled);
		}

		/// <summary>Text that fits does not move.</summary>
		[Test] public void ShortTextStays()
		{
			ticker.RTF.Text = "Short";
			Pointer("OnMouseEnter");
			Thread.Sleep(200);
			Application.DoEvents();
			Assert.AreEqual(0, ticker.RTF.Left);
		}

		/// <summary>PreferredHeight grows by a line height per line.</summary>
		[Test] public void PreferredHeight()
		{
			ticker.RTF.Text = "one";
			int h = ticker.PreferredHeight;
			ticker.RTF.Text = "one\ntwo\nthree";
			Assert.AreEqual(h + 2 * ticker.RTF.Font.Height, ticker.PreferredHeight);
		}
	}
}
