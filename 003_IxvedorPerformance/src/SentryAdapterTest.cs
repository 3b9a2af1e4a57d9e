/*
 * Writes a small SMF file into a temporary folder, opens a SentryAdapter on that folder and reads
 * four items over the first fifteen seconds. Every row of every returned table is flattened to
 * text, then the rows are sorted and compared with one expected string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Ixvedor.Library.Performance;
using NUnit.Framework;

namespace Ixvedor.Performance
{
	[TestFixture]
	public class SentryAdapterTest
	{
		[Test]
		public void GetDataOfTwoCategories()
		{
			// An SMF 2.2.1 file: the header (GMT 0), the classes CPU and Memory, then two data
			// records of each ten seconds apart.
			DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SentryAdapterTest"));
			// The adapter is given the folder, not this file.
			File.WriteAllLines(Path.Combine(dir.FullName, "test.1.SMF"), new string[] {
				"2.2.1,,,0,0,,,2020,1,1,12,0,0,0,0,0",
				"2.2.1,,,0,5,,,2020,1,1,12,0,0,0,0,0,CPU,0,Busy,Idle",
				"2.2.1,,,0,5,,,2020,1,1,12,0,0,0,0,0,Memory,0,Free",
				"2.2.1,,CPU,1,,,,2020,1,1,12,0,10,0,1,0,,0,30,70",
				"2.2.1,,Memory,2,,,,2020,1,1,12,0,10,0,2,0,,0,512",
				"2.2.1,,CPU,1,,,,2020,1,1,12,0,20,0,3,0,,0,40,60",
				"2.2.1,,Memory,2,,,,2020,1,1,12,0,20,0,4,0,,0,500" });
			List<string> rows = new List<string>();
			using (SentryAdapter adapter = new SentryAdapter(dir))
			{
				// Busy twice, for two instances: its rows still come once.
				PerformanceItem[] items = { new PerformanceItem("CPU", "Busy"), new PerformanceItem("Memory", "Free"), new PerformanceItem("CPU", "Idle"), new PerformanceItem("CPU", "Busy", "1") };
				// The end bound 12:00:15 keeps the records stamped 12:00:10 and leaves out those
				// at 12:00:20.
				foreach (DataTable table in adapter.GetData(items, new DateTime(2020, 1, 1, 12, 0, 0), new DateTime(2020, 1, 1, 12, 0, 15)))
					foreach (DataRow row in table.Rows)
						rows.Add(table.TableName + " " + row[Data.COUNTER] + " " + row[Data.VALUE] + " " + ((DateTime)row[Data.TIME]).Second);
			}
			// Sorting makes the check independent of the order of tables and rows.
			rows.Sort();
			// CPU gives 30 and 70 from the first CPU record, and Memory gives 512 from the first
			// Memory record.
			Assert.AreEqual("CPU Busy 30 10,CPU Idle 70 10,Memory Free 512 10", String.Join(",", rows.ToArray()));
		}
	}
}
