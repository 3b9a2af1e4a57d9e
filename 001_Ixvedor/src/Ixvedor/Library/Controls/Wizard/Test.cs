/*
 * Builds a three-page wizard, shows it modally in a WizardDialog owned by a Test form, then
 * disposes the dialog and exits with code 0. An exception skips the exit and is printed to the
 * console, with its stack trace on the error stream. The wizard's finish step always reports
 * success, and each page shows a bordered label sized by the digit in its name.
 */
namespace Ixvedor.Library.Controls.Wizard
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	/// <summary>A small test class for the Wizard classes.</summary>
	public class Test : Form
	{
		[STAThread] public static void Main(String[] args)
		{
			try
			{
				Form parent = new Test();

				Wizard wizard = new TestWizard();
				wizard.WindowTitle = "Some Title";

				TestWizardPage page;
				page = new TestWizardPage("Page #1", "Page #1");
				page.Description = "Page #1 description";
				wizard.addPage(page);

				page = new TestWizardPage("Page #2", "Page #2");
				page.Description = "Page #2 description";
				wizard.addPage(page);

				page = new TestWizardPage("Page #3", "Page #3");
				page.Description = "Page #3 description";
				wizard.addPage(page);

				WizardDialog dialog = new WizardDialog(parent, wizard);
				dialog.ShowDialog();
				dialog.Dispose();
				System.Environment.Exit(0);
			}
			catch (Exception e)
			{
				System.Console.Out.WriteLine(e);
				System.Console.Error.Write(e.StackTrace);
				System.Console.Error.Flush();
			}
		}

		private class TestWizard : Wizard
		{
			public TestWizard()
			{
			}

			public override bool performFinish()
			{
				return true;
			}
		}

		private class TestWizardPage : WizardPage
		{
			public TestWizardPage(string pageName, string title) : base(pageName, title)
			{
			}

			public TestWizardPage(string pageName, string title, Bitmap titleImage) : base(pageName, title, titleImage)
			{
			}

			public TestWizardPage(string pageName) : base(pageName)
			{
			}

			public override void createComponent(ContainerControl parent)
			{
				Label label = new Label();

				label.Text		= this.Name;
				label.Anchor	= AnchorStyles.Top | AnchorStyles.Left;
				label.BorderStyle	= BorderStyle.FixedSingle;

				int pos = 0;

				// For "Page #1" the '1' is at index 6, so pos is 1 and the label is 100 by 100;
				// "Page #3" gives 300 by 300. A name with no 1, 2 or 3 after its first character
				// keeps pos 0 and gets a zero-size label.
				if(this.Name.IndexOf('1') > 0)
				{
					pos = 1;
				}
				else if(Name.IndexOf('2') > 0)
				{
					pos = 2;
				}
				else if(Name.IndexOf('3') > 0)
				{
					pos = 3;
				}

				label.Size	= new System.Drawing.Size(pos * 100, pos * 100);

				SetComponent(label);
			}
		}
	}
}
