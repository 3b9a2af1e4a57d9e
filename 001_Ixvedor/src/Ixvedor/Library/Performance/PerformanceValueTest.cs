/*
 * NUnit tests of PerformanceValue equality, hashing and cloning. Identity is category, counter and
 * instance, compared without regard to letter case. Clone carries over Time, Value and Type as
 * well.
 */
namespace Ixvedor.Library.Performance
{
	using System;
	using NUnit.Framework;

	[TestFixture]
	public class PerformanceValueTest
	{
		[Test]
		public void EqualsAndClone()
		{
			PerformanceValue a = new PerformanceValue("Processor", "% Processor Time", "_Total");
			a.Time = new DateTime(2020, 1, 1);
			a.Value = 42;
			a.Type = PerformanceItemType.Timer100NsInverse;
			PerformanceValue b = new PerformanceValue("PROCESSOR", "% processor time", "_total");
			// b has no Time, Value or Type set, so those fields take no part in Equals.
			Assert.IsTrue(a.Equals(b));
			// A different instance name, "0" instead of "_Total", is enough to make the values
			// unequal.
			Assert.IsFalse(a.Equals(new PerformanceValue("Processor", "% Processor Time", "0")));

			PerformanceValue c = (PerformanceValue)a.Clone();
			Assert.AreEqual(a, c);
			Assert.AreEqual(a.Time, c.Time);
			Assert.AreEqual(42, c.Value);
			Assert.AreEqual(PerformanceItemType.Timer100NsInverse, c.Type);
		}

		/// <summary>Values equal but for letter case share a hash code, so a hashtable finds one by the other.</summary>
		[Test]
		public void HashIgnoresCase()
		{
			System.Collections.Hashtable h = new System.Collections.Hashtable();
			h[new PerformanceValue("Processor", "% Processor Time", "_Total")] = 1;
			Assert.IsTrue(h.ContainsKey(new PerformanceValue("PROCESSOR", "% processor time", "_total")));
		}
	}
}
