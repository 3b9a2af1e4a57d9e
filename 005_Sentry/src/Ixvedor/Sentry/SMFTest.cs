using System;
using System.IO;
using System.Collections;
using System.Data;
using NUnit.Framework;

namespace Ixvedor.Sentry
{
	/// <summary>
	/// Tests of SMF over small recording files written to a temporary folder.
	/// </summary>
	[TestFixture]
	public class SMFTest
	{
		// 2.2.1 fields: version,-,name,OID,type,-,-,year..ms,seq,GMT,class,triplets,counter names or values
		const string GMT = "2.2.1,,,0,0,,,2020,1,1,0,0,0,0,1,2,,0\n";
		const string CPU = "2.2.1,,,0,5,,,2020,1,1,0,0,0,0,2,0,Cpu,0,A,B,C\n";
		const string MEM = "2.2.1,,,0,5,,,2020,1,1,0,0,0,0,3,0,Mem,0,M\n";
		static readonly DateTime T0 = new DateTime(2020, 1, 1, 8, 0, 0); // 10:00 less 2 GMT hours
		string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		int dirs;

		static string Data(string cls, int hour, string values)
		{
			return "2.2.1,," + cls + ",1,0,,,2020,1,1," + hour + ",0,0,0,9,0,,0," + values + "\n";
		}

		static PerfClass Class(string name, params string[] counters)
		{
			return new PerfClass(name, new ArrayList(counters));
		}

		/// <summary>Writes name/content pairs into a new folder and opens an SMF on it.</summary>
		SMF Open(params string[] files)
		{
			DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(root, "" + dirs++));
			for (int i = 0; i < files.Length; i += 2) {
				File.WriteAllText(Path.Combine(dir.FullName, files[i]), files[i + 1]);
			}
			return new SMF(dir, "T", "I", "C", "V", "-");
		}

		[TestFixtureTearDown] public void Clean()
		{
			Directory.Delete(root, true);
		}

		[Test] public void TwoClasses()
		{
			using (SMF smf = Open("a.1.SMF", GMT + CPU + MEM + Data("Cpu", 10, "1,2,3") + Data("Mem", 10, "7") + Data("Cpu", 11, "4,5,6") + Data("Mem", 12, "8"))) {
				DataTable[] t = smf.GetData(new PerfClass[] {Class("Cpu", "A", "B", "C"), Class("Mem", "M")}, T0, T0.AddHours(1));
				Assert.AreEqual(2, t.Length);
				Assert.AreEqual(6, t[0].Rows.Count);
				Assert.AreEqual(new object[] {T0.AddHours(1), "-", "C", "6"}, t[0].Rows[5].ItemArray);
				Assert.AreEqual(1, t[1].Rows.Count);
				DataTable m = smf.GetData("Mem", "M", T0, T0.AddHours(2));
				Assert.AreEqual(new object[] {T0.AddHours(2), "-", "M", "8"}, m.Rows[1].ItemArray);
			}
		}

		[Test] public void MultiInstanceCompressed()
		{
			// 2.2.2 fields: version,OID,type or name,year..ms,seq,class,triplets,3 triplet fields,
			// counter names or instance and values; the GMT config record has GMT in its 18th field
			string s = "2.2.2,0,0,2020,1,1,0,0,0,0,1,,0,,,,,2\n2.2.2,0,5,2020,1,1,0,0,0,0,2,Disk,1,0,2,1,Inst,R,W\n"
				+ "2.2.2,5,Disk,2020,1,1,10,0,0,0,3,,1,0,2,1,c:,4,5\n2.2.2,5,Disk,2020,1,1,10,0,0,0,4,,1,0,2,1,d:,6,7\n";
			using (SMF smf = Open("d.1.SMF", s.Replace(',', '\t'))) {
				DataTable t = smf.GetData(new PerfClass[] {Class("Disk", "R", "W")}, T0, T0)[0];
				Assert.AreEqual(new object[] {T0, "d:", "W", "7"}, t.Rows[3].ItemArray);
			}
		}

		/// <summary>a is skipped; b has one data record, c over 8 KB.</summary>
		[Test] public void BadFileSkippedOthersRead()
		{
			string c = GMT + MEM;
			for (int i = 0; i < 300; i++) {
				c += Data("Mem", 11, "" + i);
			}
			using (SMF smf = Open("a.1.SMF", GMT.Replace("2.2.1", "9.9"), "b.1.SMF", GMT + MEM + Data("Mem", 10, "7"), "c.1.SMF", c)) {
				Assert.AreEqual(301, smf.GetData(new PerfClass[] {Class("Mem", "M")}, T0, T0.AddHours(1))[0].Rows.Count);
			}
			StringAssert.Contains("'9.9' is not supported", File.ReadAllText(Path.Combine(Environment.CurrentDirectory, "SMF.log")));
		}

		/// <summary>File b lacks Cpu, asked before Mem; Cpu's counters are asked in part and out of order.</summary>
		[Test] public void ClassMissingInAFileAndCountersOutOfOrder()
		{
			string b = GMT + MEM + Data("Mem", 10, "8") + Data("Mem", 11, "9");
			using (SMF smf = Open("a.1.SMF", GMT + CPU + MEM + Data("Cpu", 10, "1,2,3") + Data("Mem", 11, "7"), "b.1.SMF", b)) {
				DataTable[] t = smf.GetData(new PerfClass[] {Class("Cpu", "C", "A"), Class("Mem", "M")}, T0, T0.AddHours(1));
				Assert.AreEqual(3, t[1].Rows.Count);
				Assert.AreEqual(2, t[0].Rows.Count);
				Assert.AreEqual(new object[] {T0, "-", "C", "3"}, t[0].Rows[0].ItemArray);
			}
		}

		[Test] public void SecondSMFWhileFirstOpen()
		{
			using (SMF a = Open("a.1.SMF", GMT + MEM + Data("Mem", 10, "7")))
			using (SMF b = Open()) {
				Assert.AreEqual(1, a.GetData("Mem", "M", T0, T0).Rows.Count);
			}
		}

		[Test] public void MissingFolderClosesLog()
		{
			Assert.Throws<ArgumentException>(delegate { new SMF(new DirectoryInfo(Path.Combine(root, "none")), "T", "I", "C", "V", "-"); });
			File.Open(Path.Combine(Environment.CurrentDirectory, "SMF.log"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
		}
	}
}
