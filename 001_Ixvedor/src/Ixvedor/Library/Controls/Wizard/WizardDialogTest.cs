/*
 * Tests WizardDialog by clicking the buttons of a three-page wizard. The fixture registers itself
 * as the page-changed listener and counts notifications in changes. TestWizard records that
 * performFinish ran, and TestPage gives each page a name, a description and a plain Label as its
 * component. Find walks the dialog's control tree so buttons can be reached by their captions.
 */
namespace Ixvedor.Library.Controls.Wizard
{
	using System.Windows.Forms;
	using Ixvedor.Library.Controls.BasicDialog;
	using NUnit.Framework;

	[TestFixture]
	public class WizardDialogTest : IPageChangedListener
	{
		private int changes;

		public void pageChanged(PageChangedEvent e)
		{
			changes++;
		}

		private class TestWizard : Wizard
		{
			public bool finished;

			public override bool performFinish()
			{
				// Sets finished and returns true; after Finish is clicked, the test expects the
				// dialog to be hidden.
				return finished = true;
			}
		}

		private class TestPage : WizardPage
		{
			public TestPage(string name) : base(name, name)
			{
				Description = name + " description";
			}

			public override void createComponent(ContainerControl parent)
			{
				SetComponent(new Label());
			}
		}

		// The control under c whose Text is text.
		private static Control Find(Control c, string text)
		{
			foreach (Control child in c.Controls)
			{
				// Search is depth first: a child's own Text is checked before its subtree, and the
				// first match in control order wins.
				Control found = child.Text == text ? child : Find(child, text);
				if (found != null)
					return found;
			}
			return null;
		}

		[Test]
		public void NextBackMessageAndListeners()
		{
			TestWizard wizard = new TestWizard();
			TestPage p1 = new TestPage("P1"), p2 = new TestPage("P2"), p3 = new TestPage("P3");
			wizard.addPage(p1);
			wizard.addPage(p2);
			wizard.addPage(p3);
			WizardDialog dialog = new WizardDialog(null, wizard);
			dialog.Show();
			dialog.addPageChangedListener(this);
			// The listener is added twice, yet changes reaches 1 after a single move, so a
			// duplicate listener is notified only once.
			dialog.addPageChangedListener(this);
			Button back = (Button)Find(dialog, "&Back"), next = (Button)Find(dialog, "&Next");
			Control message = dialog.Controls.Find("messageLabel", true)[0];

			Assert.AreSame(p1, dialog.CurrentPage);
			Assert.IsFalse(back.Enabled);
			// Next is enabled only while the current page's PageComplete is true.
			p1.PageComplete = false;
			Assert.IsFalse(next.Enabled);
			p1.PageComplete = true;
			next.PerformClick();
			Assert.AreEqual(1, changes);
			Assert.AreSame(p2, dialog.CurrentPage);
			Assert.IsNotNull(Find(dialog, "P2"));
			Assert.AreEqual("P2 description", message.Text);
			p2.setMessage("Check this", IMessageProviderFields.WARNING);
			Assert.AreEqual("Check this", message.Text);
			// This moves to P3, the last page, where Next is disabled.
			next.PerformClick();
			Assert.IsFalse(next.Enabled);
			back.PerformClick();
			Assert.AreSame(p2, dialog.CurrentPage);
			back.PerformClick();
			Assert.AreSame(p1, dialog.CurrentPage);
			// Four page changes in all: Next twice and Back twice.
			Assert.AreEqual(4, changes);

			((Button)Find(dialog, "&Finish")).PerformClick();
			Assert.IsTrue(wizard.finished);
			Assert.IsFalse(dialog.Visible);
			dialog.Dispose();
		}
	}
}
