/*
 * NUnit tests of three selector controls. Each test puts its control on a fresh form, sets a value
 * through the control's property and reads it back, with list and range checks where the control
 * has them.
 */
namespace Ixvedor.Library.Controls.Input
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using NUnit.Framework;

	[TestFixture]
	public class SelectorTest
	{
		/// <summary>
		/// Open creates this form before each test and Close disposes it after, so no control
		/// carries over from one test to the next.
		/// </summary>
		private Form form;

		[SetUp] public void Open() { form = new Form(); }

		[TearDown] public void Close() { form.Dispose(); }

		/// <summary>
		/// The control is added to the form and the form is shown before any property is set, so
		/// values are set on a control that is on screen.
		/// </summary>
		private void Show(Control c)
		{
			form.Controls.Add(c);
			form.Show();
		}

		[Test] public void Anchor()
		{
			AnchorSelector a = new AnchorSelector();
			Show(a);
			a.SelectedAnchor = AnchorStyles.Top | AnchorStyles.Right;
			Assert.AreEqual(AnchorStyles.Top | AnchorStyles.Right, a.SelectedAnchor);
		}

		/// <summary>The list holds the members of the value's enum.</summary>
		[Test] public void Enum()
		{
			EnumSelector e = new EnumSelector();
			Show(e);
			e.SelectedValue = DayOfWeek.Friday;
			Assert.AreEqual(DayOfWeek.Friday, e.SelectedValue);
			// The combo box is looked up by name among direct children only (false). Its seven
			// items are the seven members of DayOfWeek.
			Assert.AreEqual(7, ((ComboBox)e.Controls.Find("enumComboBox", false)[0]).Items.Count);
		}

		/// <summary>Points within -1024..2048 are kept, one past either end is refused.</summary>
		[Test] public void Position()
		{
			PositionSelector p = new PositionSelector();
			Show(p);
			p.SelectedPoint = new Point(-1024, 2048);
			Assert.AreEqual(new Point(-1024, 2048), p.SelectedPoint);
			Assert.Throws<ArgumentOutOfRangeException>(delegate { p.SelectedPoint = new Point(-1025, 0); });
			Assert.Throws<ArgumentOutOfRangeException>(delegate { p.SelectedPoint = new Point(0, 2049); });
		}
	}
}
