namespace System.Windows.Forms
{
	using System.Drawing;
	using NUnit.Framework;

	[TestFixture]
	public class RichTextBoxSeparateScrollTest
	{
		/// <summary>Lines are appended in their colour, the scroll bar follows the last one and moves the shown lines; ClearText empties the box.</summary>
		[Test] public void AddAndClear()
		{
			using (Form f = new Form())
			{
				RichTextBoxSeparateScroll s = new RichTextBoxSeparateScroll();
				f.Controls.Add(s);
				f.Show();
				RichTextBox rtf = (RichTextBox)s.Controls.Find("rtfControl", false)[0];
				ScrollBar bar = (ScrollBar)s.Controls.Find("vsbControl", false)[0];
				for (int i = 0; i < 30; i++)
					s.AddText("line " + i, i % 2 == 0 ? Color.Red : Color.Blue);
				Application.DoEvents();
				Assert.AreEqual("line 29", rtf.Lines[29]);
				rtf.Select(rtf.GetFirstCharIndexFromLine(28), 1);
				Assert.AreEqual(Color.Red.ToArgb(), rtf.SelectionColor.ToArgb());
				rtf.Select(rtf.GetFirstCharIndexFromLine(29), 1);
				Assert.AreEqual(Color.Blue.ToArgb(), rtf.SelectionColor.ToArgb());
				Assert.AreEqual(rtf.Lines.Length, bar.Value);
				Assert.AreEqual(bar.Maximum, bar.Value);
				int y = rtf.GetPositionFromCharIndex(rtf.GetFirstCharIndexFromLine(29)).Y;
				Assert.IsTrue(y >= 0 && y < rtf.Height, "last line at " + y);
				// Moving the bar selects the shown lines, up to the one its value marks, to scroll them into view.
				string selected = "";
				rtf.SelectionChanged += delegate { if (rtf.SelectionLength > selected.Length) selected = rtf.SelectedText; };
				bar.Value = bar.Minimum + 5;
				StringAssert.EndsWith("line " + (bar.Value - 1) + "\n", selected);
				s.ClearText();
				Assert.AreEqual("", rtf.Text.Trim());
			}
		}
	}
}
