namespace Ixvedor.Performance
{
	using System.Collections;
	using Ixvedor.Library.Performance;
	using NUnit.Framework;

	[TestFixture]
	public class PDHCollectorTest
	{
		[Test]
		public void Collect()
		{
			WMICollectorTest.Run(new PDHCollector());
		}

		[Test]
		public void Unwatched()
		{
			WMICollectorTest.RunUnwatched(new PDHCollector());
		}

		/// <summary>
		/// As WMICollector answers: TOTAL only where the system has one, an instance collected
		/// through ALL is contained, and SetItems keeps every item that exists.
		/// </summary>
		[Test]
		public void TotalContainsSetItems()
		{
			PDHCollector c = new PDHCollector();
			ArrayList errors = new ArrayList();
			c.CollectorError += delegate(ICollector s, CollectorErrorArgs a) { errors.Add(a.Message); };
			// Network Interface (lo, eth0, ...) has no total instance.
			CollectionAssert.DoesNotContain(c.GetAllInstanceNames("Network Interface"), PerformanceItem.TOTAL);
			c.AddItem(new PerformanceItem("Network Interface", "Bytes Received/sec", PerformanceItem.TOTAL));
			Assert.AreEqual(1, errors.Count);
			Assert.AreEqual(0, c.GetItems().Length);

			c.AddItem(new PerformanceItem("Processor", "% User Time", PerformanceItem.ALL));
			Assert.IsTrue(c.Contains(new PerformanceItem("Processor", "% User Time", "0")));
			Assert.IsFalse(c.Contains(new PerformanceItem("Processor", "% Idle Time", "0")));

			c.SetItems(new PerformanceItem[] {
				new PerformanceItem("Processor", "% User Time", "0"),
				new PerformanceItem("Processor", "No Such Counter", "0"),
				new PerformanceItem("Processor", "% Processor Time", PerformanceItem.TOTAL) });
			Assert.AreEqual(2, errors.Count);
			Assert.AreEqual(2, c.GetItems().Length);
		}
	}
}
