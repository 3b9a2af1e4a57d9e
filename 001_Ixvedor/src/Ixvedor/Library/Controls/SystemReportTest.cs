/*
 * One NUnit test that shows a SystemReport on a form and searches the plain Text of its RTF
 * control. The expected headings are fixed, but the expected values come from the same
 * AuditWrapper instance, so they follow the machine the test runs on.
 */
namespace Ixvedor.Library.Controls
{
	using System.Windows.Forms;
	using audit;
	using NUnit.Framework;

	[TestFixture]
	public class SystemReportTest
	{
		/// <summary>The report holds every part, filled from the audit; every present device is listed, removable or not.</summary>
		[Test] public void Report()
		{
			using (Form f = new Form())
			{
				SystemReport r = new SystemReport();
				f.Controls.Add(r);
				f.Show();
				string t = r.RtfControl.Text;
				foreach (string part in new string[] { "Hardware", "Mainboard", "CPU's", "Logical disks", "Network cards", "Users", "Groups", "Software", "Installed programs" })
					StringAssert.Contains(part + " \n", t);
				AuditWrapper a = AuditWrapper.GetInstance();
				// "\nlo \n" and "\nroot \n" expect a network card named lo and a user named root,
				// each on a line of its own.
				foreach (string s in new string[] { a.cpus[0].Name, a.logicalDisks[0].Name, "\nlo \n", "\nroot \n", a.operatingSystem.Name, "Program: " + a.software[0].Name })
					StringAssert.Contains(s, t);
				foreach (Device d in a.presentDevices)
					StringAssert.Contains("\n" + d.Name + " \n", t);
			}
		}
	}
}
