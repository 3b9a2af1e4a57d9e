/*
 * Puts a ScrollableLinkLabel on a form and feeds it through AddText, then checks what Label.Text
 * shows. It drives a click by calling the non-public Control.OnMouseUp through reflection and
 * reads the result from LinkClickedHandler.
 */
namespace Ixvedor.Library.Controls
{
	using System;
	using System.Reflection;
	using System.Windows.Forms;
	using NUnit.Framework;

	[TestFixture]
	public class ScrollableLinkLabelTest
	{
		/// <summary>The newest lines show within the window, a click gives its line, ClearText empties the label.</summary>
		[Test] public void LinesAndClick()
		{
			using (Form f = new Form())
			{
				ScrollableLinkLabel l = new ScrollableLinkLabel();
				f.Controls.Add(l);
				f.Show();
				ScrollableLinkLabel.LinkLabelText[] texts = new ScrollableLinkLabel.LinkLabelText[20];
				for (int i = 0; i < 20; i++)
					l.AddText(texts[i] = new ScrollableLinkLabel.LinkLabelText("line " + i, "n" + i));
				// Lets the form handle its pending messages before Label.Text is read.
				Application.DoEvents();
				string[] shown = l.Label.Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				Assert.Less(shown.Length, 20);
				Assert.AreEqual("line " + (20 - shown.Length), shown[0]);
				Assert.AreEqual("line 19", shown[shown.Length - 1]);
				ScrollableLinkLabel.LinkLabelText got = null;
				l.LinkClickedHandler = delegate(object sender, ScrollableLinkLabel.LinkLabelText text) { got = text; };
				typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(l.Label,
					new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, l.Label.Font.Height * 3 / 2, 0) });
				Assert.AreSame(texts[21 - shown.Length], got);
				l.ClearText();
				Assert.AreEqual("", l.Label.Text);
			}
		}
	}
}
