/*
 * Tests WMICollector through Run and RunUnwatched, which accept any ICollector. Run checks
 * instance, category and counter listing, then item adding with its change and error events. It
 * then checks collection after Start and ForceCollect, compares readings with /proc/meminfo, and
 * checks that Stop halts collection until the next Start. The event handlers fill lists and signal
 * an AutoResetEvent, so the test thread waits on collected with a timeout.
 */
namespace Ixvedor.Performance
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Text.RegularExpressions;
	using System.Threading;
	using Ixvedor.Library;
	using Ixvedor.Library.Performance;
	using NUnit.Framework;

	[TestFixture]
	public class WMICollectorTest
	{
		[Test]
		public void Collect()
		{
			Run(new WMICollector());
		}

		/// <summary>
		/// The jobs of an ICollector over this machine's Processor and Mono Memory counters.
		/// </summary>
		public static void Run(ICollector c)
		{
			ArrayList changes = new ArrayList(), errors = new ArrayList();
			// Holds the latest CollectorEventArgs and is read only after a successful WaitOne.
			CollectorEventArgs pass = null;
			// Each successful WaitOne consumes one Set, so every wait needs a new collection.
			AutoResetEvent collected = new AutoResetEvent(false);
			c.CollectorChanged += delegate(object s, CollectorChangedEventArgs a) { changes.Add(a); };
			c.CollectorError += delegate(ICollector s, CollectorErrorArgs a) { errors.Add(a.Message); };
			c.CollectorEvent += delegate(ICollector s, CollectorEventArgs a) { pass = a; collected.Set(); };

			ArrayList instances = new ArrayList();
			instances.Add(PerformanceItem.TOTAL);
			// The expected names are TOTAL plus one per logical processor, 0 to n-1; four
			// processors give five names.
			for (int i = 0; i < Environment.ProcessorCount; i++) instances.Add(i.ToString());
			CollectionAssert.AreEquivalent(instances, c.GetInstanceNames("Processor"));
			ArrayList all = new ArrayList(instances);
			// GetAllInstanceNames adds the ALL and ANY wildcards to the real instance names.
			all.Add(PerformanceItem.ALL);
			all.Add(PerformanceItem.ANY);
			CollectionAssert.AreEquivalent(all, c.GetAllInstanceNames("Processor"));
			CollectionAssert.Contains(c.GetCategories(), "Processor");
			CollectionAssert.Contains(c.GetCounters("Processor"), "% User Time");

			PerformanceItem[] items = {
				new PerformanceItem("Mono Memory", "Total Physical Memory", c.GetInstanceNames("Mono Memory")[0]),
				new PerformanceItem("Processor", "% User Time", PerformanceItem.ALL),
				new PerformanceItem("Processor", "% Processor Time", PerformanceItem.TOTAL) };
			foreach (PerformanceItem item in items) c.AddItem(item);
			ArrayList listed = new ArrayList();
			foreach (PerformanceItem item in c.GetItems()) listed.Add(item.ToString());
			Assert.AreEqual(3, listed.Count);
			foreach (PerformanceItem item in items)
			{
				CollectionAssert.Contains(listed, item.ToString());
				Assert.IsTrue(c.Contains(item));
			}
			// Each AddItem raises one CollectorChanged, and the third event carries all three
			// items.
			Assert.AreEqual(3, changes.Count);
			Assert.AreEqual(3, ((CollectorChangedEventArgs)changes[2]).Items.Length);
			PerformanceItem missing = new PerformanceItem("Processor", "No Such Counter", "0");
			// An unknown counter raises exactly one CollectorError, and the item is not added.
			c.AddItem(missing);
			Assert.AreEqual(1, errors.Count);
			Assert.IsFalse(c.Contains(missing));

			c.Start();
			Assert.IsTrue(collected.WaitOne(10000));
			// Mono counts processor time in ticks of 10 ms: a rate needs a longer interval.
			Thread.Sleep(1000);
			// ForceCollect must deliver within 5 seconds instead of waiting for the next interval.
			c.ForceCollect();
			Assert.IsTrue(collected.WaitOne(5000), "ForceCollect waited for the interval");
			Hashtable vals = new Hashtable();
			foreach (PerformanceValue v in pass.Data) vals[v.Counter + "|" + v.Instance] = v;
			// Values are keyed by counter and instance. The ALL item yields one value per
			// instance, TOTAL included, and memory and total processor time add 2 more.
			Assert.AreEqual(instances.Count + 2, vals.Count);
			// MemTotal is given in kB, so multiplying by 1024 gives bytes. The comparison allows a
			// tolerance of one millionth.
			long memory = long.Parse(Regex.Match(File.ReadAllText("/proc/meminfo"), @"MemTotal:\s+(\d+)").Groups[1].Value) * 1024;
			Assert.AreEqual(memory, ((PerformanceValue)vals["Total Physical Memory|" + items[0].Instance]).Value, memory * 1e-6);
			foreach (string i in instances) Assert.AreEqual(PerformanceItemType.Timer100Ns, ((PerformanceValue)vals["% User Time|" + i]).Type);
			double total = ((PerformanceValue)vals["% Processor Time|" + PerformanceItem.TOTAL]).Value;
			// The total is a percentage from 0 to 100; the failure message shows the actual value.
			Assert.IsTrue(total >= 0 && total <= 100, total.ToString());

			Assert.AreSame(Message.OK_MESSAGE, c.Stop());
			c.ForceCollect();
			// After Stop, ForceCollect produces nothing within half a second and raises no new
			// error.
			Assert.IsFalse(collected.WaitOne(500));
			Assert.AreEqual(1, errors.Count);
			c.Start();
			Assert.IsTrue(collected.WaitOne(10000), "Start after Stop collects again");
			c.Stop();
		}

		[Test]
		public void Unwatched()
		{
			RunUnwatched(new WMICollector());
		}

		/// <summary>
		/// With no CollectorError handler a failure is not thrown, and Stop returns before Start.
		/// </summary>
		public static void RunUnwatched(ICollector c)
		{
			PerformanceItem missing = new PerformanceItem("Processor", "No Such Counter", "0");
			c.AddItem(missing);
			c.SetItems(new PerformanceItem[] { missing });
			Thread stop = new Thread(delegate() { c.Stop(); });
			stop.IsBackground = true;
			stop.Start();
			// Stop runs on a background thread so that a hang fails the test after 5 seconds
			// instead of blocking it. Being a background thread, it does not keep the process
			// alive.
			Assert.IsTrue(stop.Join(5000), "Stop before Start returns");
		}
	}
}
