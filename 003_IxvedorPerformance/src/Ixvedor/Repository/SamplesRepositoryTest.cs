/*
 * Runs the shared DataRepositoryTest batches through SamplesRepository, which stores them in an
 * embedded Firebird database, and checks reads, stamps and removal. After Dispose the test opens
 * the database file directly and expects the Samples table to be empty.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using Ixvedor.Library.Performance;
using Ixvedor.Performance;
using NUnit.Framework;

namespace Ixvedor.Repository
{
	[TestFixture]
	public class SamplesRepositoryTest
	{
		[Test]
		public void AddReadRemoveDispose()
		{
			DateTime t0 = DataRepositoryTest.T0;
			PerformanceItem inst0 = DataRepositoryTest.Inst0;
			SamplesRepository repository = new SamplesRepository();
			DataRepositoryTest.AddThreeBatches(repository);
			Assert.AreEqual(2, repository.GetLastSample(DataRepositoryTest.All).Length);
			PerformanceValue[] data = repository.GetData(inst0, t0.AddSeconds(5), t0.AddSeconds(20));
			Assert.AreEqual(2, data.Length);
			Assert.AreEqual(30.0, data[0].Value);
			Assert.AreEqual(t0.AddSeconds(20), data[1].Time);
			// Instance 1 has three samples, one from each batch.
			Assert.AreEqual(3, repository.GetAllData(new PerformanceItem("Cat", "Ctr", "1")).Length);
			Assert.AreEqual(t0, repository.GetFirstStamp());
			Assert.AreEqual(t0, repository.GetFirstStamp(inst0));
			Assert.AreEqual(t0.AddSeconds(20), repository.GetLastStamp());
			// Three batches give a highest sample number of 3.
			Assert.AreEqual(3, repository.GetBigestSampleNo());
			// A start time later than the end time is refused.
			Assert.Throws<ArgumentException>(delegate { repository.GetData(inst0, t0.AddSeconds(1), t0); });
			repository.RemoveBefore(t0.AddSeconds(10));
			// Stamps at or before the bound are removed, so only the T0+20 sample of instance 0 is
			// left.
			Assert.AreEqual(1, repository.GetAllData(inst0).Length);
			repository.Dispose();
			using (FbConnection connection = new FbConnection("ServerType=1;Database=DataRepository.fdb;User=SYSDBA;Password=masterkey;Pooling=false"))
			{
				connection.Open();
				// A count of 0 shows that the repository's rows are gone from the file once it is
				// disposed.
				Assert.AreEqual(0, new FbCommand("SELECT count(*) FROM Samples", connection).ExecuteScalar());
			}
		}
	}
}
