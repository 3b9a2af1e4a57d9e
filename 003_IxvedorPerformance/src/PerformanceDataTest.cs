/*
 * NUnit tests of DataRepository, plus fixtures that SamplesRepositoryTest also uses. The fixtures
 * are T0, the items All and Inst0, Batch, which builds the values for one time, and
 * AddThreeBatches, which fills any IRepository and checks its averages. Each test starts from a
 * new repository, so no data carries between tests.
 */
using System;
using Ixvedor.Library.Performance;
using NUnit.Framework;

namespace Ixvedor.Performance
{
	[TestFixture]
	public class DataRepositoryTest
	{
		internal static readonly DateTime T0 = new DateTime(2020, 1, 1, 12, 0, 0);
		/// <summary>
		/// With PerformanceItem.ALL as its instance, this item makes reads span every instance of
		/// Cat\Ctr.
		/// </summary>
		internal static readonly PerformanceItem All = new PerformanceItem("Cat", "Ctr", PerformanceItem.ALL);
		internal static readonly PerformanceItem Inst0 = new PerformanceItem("Cat", "Ctr", "0");

		/// <summary>
		/// Values of instances 0, 1, ... of one counter, stamped t.
		/// </summary>
		internal static PerformanceValue[] Batch(string category, DateTime t, params double[] values)
		{
			PerformanceValue[] batch = new PerformanceValue[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				batch[i] = new PerformanceValue(category, "Ctr", i.ToString());
				batch[i].Time = t;
				batch[i].Value = values[i];
				batch[i].Type = PerformanceItemType.RawFraction;
			}
			return batch;
		}

		/// <summary>
		/// Instances 0 and 1 given 10/20, 30/40, 50/60 ten seconds apart: each one's time-weighted
		/// average moves on, 40 and 50.
		/// </summary>
		internal static void AddThreeBatches(IRepository repository)
		{
			for (int i = 0; i < 3; i++)
				repository.Add(Batch("Cat", T0.AddSeconds(10 * i), 10 + 20 * i, 20 + 20 * i));
			// The expected 40 and 50 are (30+50)/2 and (40+60)/2. Each is the mean over the two
			// ten-second intervals, with each interval taking the value of the sample that closes
			// it.
			PerformanceValue[] average = repository.GetAverageData(All);
			Assert.AreEqual(2, average.Length);
			Assert.AreEqual(40.0, average[0].Value);
			Assert.AreEqual(50.0, average[1].Value);
		}

		[Test]
		public void AddAndRead()
		{
			DataRepository repository = new DataRepository();
			AddThreeBatches(repository);
			// Instance 1's last sample is 60, from the batch at T0+20.
			Assert.AreEqual(60.0, repository.GetLastSample(new PerformanceItem("Cat", "Ctr", "1"))[0].Value);
			Assert.AreEqual(2, repository.GetLastSample(All).Length);
			// The window T0+5 to T0+20 takes the samples at T0+10 (value 30) and T0+20, so the end
			// bound is included.
			PerformanceValue[] data = repository.GetData(Inst0, T0.AddSeconds(5), T0.AddSeconds(20));
			Assert.AreEqual(2, data.Length);
			Assert.AreEqual(30.0, data[0].Value);
			Assert.AreEqual(T0.AddSeconds(20), data[1].Time);
			// All spans both instances: 3 batches times 2 instances gives 6 values.
			Assert.AreEqual(6, repository.GetAllData(All).Length);
			Assert.AreEqual(T0, repository.GetFirstStamp());
			Assert.AreEqual(T0, repository.GetFirstStamp(Inst0));
			Assert.AreEqual(T0.AddSeconds(20), repository.GetLastStamp());
			Assert.AreEqual(T0.AddSeconds(20), repository.GetLastStamp(All));
			Assert.AreEqual(3, repository.GetBigestSampleNo());
			Assert.Throws<ArgumentException>(delegate { repository.GetData(Inst0, T0.AddSeconds(1), T0); });
		}

		[Test]
		public void RemoveAndClear()
		{
			DataRepository repository = new DataRepository();
			for (int i = 0; i < 4; i++)
				repository.Add(Batch("Cat", T0.AddSeconds(10 * i), i));
			repository.Add(Batch("Other", T0.AddSeconds(40), 7));
			// Removing before T0 also drops the sample at T0, so this bound is included too.
			repository.RemoveBefore("Cat", T0);
			Assert.AreEqual(T0.AddSeconds(10), repository.GetFirstStamp(Inst0));
			// Equal bounds remove exactly the sample at T0+10.
			repository.Remove("Cat", T0.AddSeconds(10), T0.AddSeconds(10));
			// RemoveAfter drops the sample at T0+30, so only the value 2 at T0+20 is left.
			repository.RemoveAfter("Cat", T0.AddSeconds(30));
			PerformanceValue[] data = repository.GetAllData(Inst0);
			Assert.AreEqual(1, data.Length);
			Assert.AreEqual(2.0, data[0].Value);
			repository.Clear("Cat");
			Assert.AreEqual(0, repository.GetAllData(Inst0).Length);
			// Clear acts on Cat only. Other's single batch remains, and the highest sample number
			// reads 1.
			Assert.AreEqual(1, repository.GetBigestSampleNo());
			repository.RemoveBefore(T0.AddSeconds(40));
			// RemoveBefore without a category removes from every category, Other included.
			Assert.AreEqual(0, repository.GetBigestSampleNo());
			repository.Add(Batch("Cat", T0.AddSeconds(50), 5));
			// Adding still works after everything has been removed, and the new sample can be
			// read.
			Assert.AreEqual(5.0, repository.GetLastSample(Inst0)[0].Value);
		}
	}
}
