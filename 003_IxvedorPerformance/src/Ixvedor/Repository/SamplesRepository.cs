/*
 * Keeps the most recent batch of performance values in an in-memory tree and writes each batch to
 * a Samples table in an embedded Firebird database. The tree is rooted at currentSample and
 * reached directly through two hashtables keyed by counter ID and instance ID. The constructor
 * empties the table, or rebuilds the database when that fails, then prepares every command on one
 * shared connection. Add merges a batch into memory and then inserts it as rows. Latest values,
 * averages and stamps are read from memory, while history and first stamps come from SQL. Most
 * methods take the lock on currentSample before using the connection, and Dispose must be the last
 * call because it nulls the shared fields.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Threading;
using FirebirdSql.Data.FirebirdClient;
using Ixvedor.Library.Performance;
using Ixvedor.Performance;

namespace Ixvedor.Repository
{
	public class SamplesRepository : IRepository
	{
		/// <summary>
		/// Root of the in-memory tree of latest values; it also serves as the lock object for all
		/// connection and command use.
		/// </summary>
		private CurrentSample currentSample = new CurrentSample();

		/// <summary>
		/// Maps CounterID to its CurrentSampleCounter. It is filled only by the private Add, so
		/// lookups skip walking the tree.
		/// </summary>
		private Hashtable counterHash = new Hashtable();
		/// <summary>
		/// Maps InstanceID to its CurrentSampleInstance, filled alongside counterHash.
		/// </summary>
		private Hashtable instanceHash = new Hashtable();

		private FbConnection connection;

		/// <summary>
		/// Commands that are prepared once and reused. Their "?" marks are bound by the order of
		/// Parameters.Add, so each call clears and re-adds them in the order the SQL names the
		/// columns.
		/// </summary>
		private FbCommand insertCommand = null;
		private FbCommand deleteCommand = null;
		private FbCommand minCommand = null;
		private FbCommand minItemCommand = null;
		private FbCommand dataCommand = null;
		private FbCommand allDataCommand = null;

		/// <summary>
		/// Counts the non-empty batches passed to Add since construction.
		/// </summary>
		private int SampleCount = 0;

		public SamplesRepository()
		{
			// Any exception here, such as a missing database file or table, sends control to the
			// catch, which creates the database and the table from scratch.
			try
			{
				connection = GetOpenedConnection();
				FbTransaction trans = connection.BeginTransaction(IsolationLevel.Serializable);
				FbCommand command = new FbCommand("DELETE FROM Samples", connection, trans);
				command.ExecuteNonQuery();
				trans.Commit();				
			}
			catch
			{
				// A database that opened is closed, and its pooled attachment let go, before it
				// is replaced.
				if(connection != null)
				{
					connection.Close();
					FbConnection.ClearPool(connection);
				}
				// Creates the file named in GetConnectionStringBuilder with a page size of 8192,
				// then opens a new connection to it.
				FbConnection.CreateDatabase(GetConnectionStringBuilder().ToString(), 8192, false, true);
				connection = GetOpenedConnection();
				FbTransaction trans = connection.BeginTransaction(IsolationLevel.Serializable);
				FbCommand command = new FbCommand("CREATE TABLE Samples (SampleTime TIMESTAMP NOT NULL, Category VARCHAR(75) NOT NULL, Counter VARCHAR(75) NOT NULL, Instance VARCHAR(125) NOT NULL, Measure DOUBLE PRECISION DEFAULT 0 NOT NULL)", connection, trans);
				command.ExecuteNonQuery();
				// The index leads with SampleTime, the column the delete and min queries work on.
				command = new FbCommand("CREATE INDEX SamplesIndex ON Samples (SampleTime, Category, Counter)", connection, trans);
				command.ExecuteNonQuery();
				trans.Commit();				
			}

			insertCommand = new FbCommand("INSERT INTO Samples(SampleTime, Category, Counter, Instance, Measure) VALUES (?,?,?,?,?)", connection);
			insertCommand.Prepare();

			deleteCommand = new FbCommand("DELETE FROM Samples WHERE SampleTime<=?", connection);
			deleteCommand.Prepare();

			minCommand = new FbCommand("SELECT min(SampleTime) FROM Samples", connection);
			minCommand.Prepare();

			minItemCommand = new FbCommand("SELECT min(SampleTime) FROM Samples WHERE Category=? and Counter=? and Instance=?", connection);
			minItemCommand.Prepare();

			dataCommand = new FbCommand("SELECT SampleTime, Category, Counter, Instance, Measure FROM Samples WHERE SampleTime>=? and SampleTime<=? and Category=? and Counter=? and Instance=? ORDER BY 1", connection);
			dataCommand.Prepare();

			allDataCommand = new FbCommand("SELECT SampleTime, Category, Counter, Instance, Measure FROM Samples WHERE Category=? and Counter=? and Instance=? ORDER BY 1", connection);
			allDataCommand.Prepare();
		}

		#region IRepository Members

		/// <summary>
		/// Clears the tree and both hashtables, disposes the prepared commands, and deletes every
		/// row in its own transaction before closing. Because the fields are set to null, a later
		/// call fails; for example, lock(null) throws ArgumentNullException.
		/// </summary>
		public void Dispose()
		{
			counterHash.Clear();
			instanceHash.Clear();
			currentSample.Clear();
			currentSample = null;
			counterHash = null;
			instanceHash = null;

			if(connection != null)
			{
				if(insertCommand != null)
				{
					insertCommand.Dispose();
					insertCommand = null;
				}

				if(deleteCommand != null)
				{
					deleteCommand.Dispose();
					deleteCommand = null;
				}

				if(minCommand != null)
				{
					minCommand.Dispose();
					minCommand = null;
				}

				if(minItemCommand != null)
				{
					minItemCommand.Dispose();
					minItemCommand = null;
				}

				if(dataCommand != null)
				{
					dataCommand.Dispose();
					dataCommand = null;
				}

				if(allDataCommand != null)
				{
					allDataCommand.Dispose();
					allDataCommand = null;
				}

				// Rows are deleted here as well as in the constructor, so the table only ever
				// holds data from the life of one instance.
				FbTransaction trans = connection.BeginTransaction(IsolationLevel.Serializable);
				FbCommand command = new FbCommand("DELETE FROM Samples", connection, trans);
				command.ExecuteNonQuery();
				trans.Commit();

				connection.Close();
				// A pooled embedded attachment left open keeps the process from ending.
				FbConnection.ClearPool(connection);
				connection = null;
			}
		}

		public void Add(PerformanceValue[] valueList)
		{
			// An empty batch returns before SampleCount or LastStamp change.
			if(valueList.Length <= 0) return;
			
			lock(currentSample)
			{
				// The whole batch is stamped with the first value's Time. For example, values
				// timed 10:00:00 and 10:00:01 are both stored at 10:00:00.
				currentSample.LastStamp = valueList[0].Time;
				foreach(PerformanceValue val in valueList)
				{
					// Creates tree nodes for values not seen before and updates those already
					// known.
					Add(val, counterHash, instanceHash, currentSample);
				}

                SampleCount++;

				// The insert runs under the en-us culture, and the caller's culture is put back
				// before the commit. If an insert throws, the culture is put back and the
				// transaction is rolled back.
				CultureInfo callerCultureInfo = Thread.CurrentThread.CurrentCulture;
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");

				CurrentSampleCategory[] categories = currentSample.CurrentSampleCategories;

				FbTransaction trans = connection.BeginTransaction(IsolationLevel.Serializable);
				insertCommand.Transaction = trans;

				try
				{
					foreach(CurrentSampleCategory cat in categories)
					{
	                    // Don't save data about processes
	                    if(cat.Name != "Process")
	                    {
						    CurrentSampleCounter [] counter = cat.CurrentSampleCounters;
						    foreach(CurrentSampleCounter coun in counter)
						    {
							    CurrentSampleInstance[] instances = coun.CurrentSampleInstances;
							    foreach(CurrentSampleInstance inst in instances)
							    {
								    // One row is written per instance, and its parameters are
								    // rebuilt for each row.
								    insertCommand.Parameters.Clear();
								    insertCommand.Parameters.Add("@SampleTime", FbDbType.TimeStamp).Value = currentSample.LastStamp;
								    insertCommand.Parameters.Add("@Category", FbDbType.VarChar, 75).Value = inst.PerformanceValue.Category;
								    insertCommand.Parameters.Add("@Counter", FbDbType.VarChar, 75).Value = inst.PerformanceValue.Counter;
								    insertCommand.Parameters.Add("@Instance", FbDbType.VarChar, 125).Value = inst.PerformanceValue.Instance;
								    insertCommand.Parameters.Add("@Measure", FbDbType.Double).Value = inst.PerformanceValue.Value;

								    insertCommand.ExecuteNonQuery();
							    }
						    }
	                    }
					}
				}
				catch
				{
					trans.Rollback();
					throw;
				}
				finally
				{
					Thread.CurrentThread.CurrentCulture = callerCultureInfo;
				}
				// The commit is reached only when every insert succeeded. Otherwise the catch has
				// already rolled back and rethrown.
				trans.Commit();
				trans.Dispose();
			}
		}
		
		/// <returns>
		/// If there is no data the method returns an array of lenght 0.
		/// </returns>
		public PerformanceValue[] GetLastSample(PerformanceItem item)
		{
			PerformanceValue[] retVal;
			lock(currentSample)
			{
				// ALL or ANY returns every instance known for the counter; any other instance
				// returns at most one value. Both come from memory, not from the table.
				if(Sample.GenericInstance(item))
				{
					ArrayList instanceValues = new ArrayList();
					CurrentSampleCounter coun = (CurrentSampleCounter)counterHash[item.CounterID];
					if(coun == null) return new PerformanceValue[0];

					CurrentSampleInstance[] insts = coun.CurrentSampleInstances;
					foreach(CurrentSampleInstance ins in insts)
					{
						instanceValues.Add(ins.PerformanceValue);
					}
					retVal = (PerformanceValue[])instanceValues.ToArray(typeof(PerformanceValue));
				}
				else
				{
					CurrentSampleInstance ins = (CurrentSampleInstance)instanceHash[item.InstanceID];
					if(ins == null) return new PerformanceValue[0];

					PerformanceValue[] vals = new PerformanceValue[1];

					vals[0] = ins.PerformanceValue;

					retVal = vals;
				}
			}
			return retVal;
		}

		public void RemoveBefore(DateTime time)
		{
			// Deletes rows with SampleTime up to and including time. The in-memory tree and
			// SampleCount are not touched.
			lock(currentSample)
			{
				deleteCommand.Transaction = connection.BeginTransaction(IsolationLevel.Serializable);				
				deleteCommand.Parameters.Clear();
				deleteCommand.Parameters.Add("@SampleTime", FbDbType.TimeStamp).Value = time;
				deleteCommand.ExecuteNonQuery();
				deleteCommand.Transaction.Commit();
			}
		}

		public DateTime GetFirstStamp(PerformanceItem item)
		{
			// Returns the earliest stored row for this exact category, counter and instance. When
			// no row matches, min yields NULL, ExecuteScalar returns DBNull, and the DateTime cast
			// throws, so the catch gives DateTime.MinValue.
			try
			{
				lock(currentSample)
				{
					minItemCommand.Parameters.Clear();
					minItemCommand.Parameters.Add("@Category", FbDbType.VarChar, 75).Value = item.Category;
					minItemCommand.Parameters.Add("@Counter", FbDbType.VarChar, 75).Value = item.Counter;
					minItemCommand.Parameters.Add("@Instance", FbDbType.VarChar, 125).Value = item.Instance;

					// GetScalar locks currentSample again while this lock is held. Monitor locks
					// are re-entrant, so the thread does not block itself.
					return (DateTime)GetScalar(minItemCommand);
				}
			}
			catch
			{
				return DateTime.MinValue;
			}
		}

		public DateTime GetLastStamp(PerformanceItem item)
		{
			DateTime retVal;
			lock(currentSample)
			{
				// Answered from memory. An unknown counter or instance gives DateTime.MaxValue,
				// which a real stamp never equals in GetData's shortcut.
				if(Sample.GenericInstance(item))
				{
					CurrentSampleCounter coun = (CurrentSampleCounter)counterHash[item.CounterID];
					if(coun == null) return DateTime.MaxValue;
					retVal = coun.LastStamp;
				}
				else
				{
					CurrentSampleInstance ins = (CurrentSampleInstance)instanceHash[item.InstanceID];
					if(ins == null) return DateTime.MaxValue;
					retVal = ins.LastStamp;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Get the first stamp in the repository.
		/// </summary>
		/// <returns>
		/// If there is no data the method returns DateTime.MinValue.
		/// </returns>
		public DateTime GetFirstStamp()
		{
			try
			{
				// An empty table makes the scalar DBNull and the cast throw, which is how the
				// MinValue result arises.
				return (DateTime)GetScalar(minCommand);
			}
			catch
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Get the last stamp in the repository.
		/// </summary>
		/// <returns>
		/// If there is no data the method returns DateTime.MinValue.
		/// </returns>
		public DateTime GetLastStamp()
		{
			// Read from memory, so rows removed by RemoveBefore do not change it.
			return currentSample.LastStamp;
		}

		/// <summary>
		/// Uses the same lookup as GetLastSample, but returns each instance's AverageSample instead
		/// of its latest value.
		/// </summary>
		public PerformanceValue[] GetAverageData(PerformanceItem item)
		{
			PerformanceValue[] retVal;
			lock(currentSample)
			{
				if(Sample.GenericInstance(item))
				{
					ArrayList instanceValues = new ArrayList();
					CurrentSampleCounter coun = (CurrentSampleCounter)counterHash[item.CounterID];
					if(coun == null) return new PerformanceValue[0];

					CurrentSampleInstance[] insts = coun.CurrentSampleInstances;
					foreach(CurrentSampleInstance ins in insts)
					{
						instanceValues.Add(ins.AverageSample);
					}
					retVal = (PerformanceValue[])instanceValues.ToArray(typeof(PerformanceValue));
				}
				else
				{
					CurrentSampleInstance ins = (CurrentSampleInstance)instanceHash[item.InstanceID];
					if(ins == null) return new PerformanceValue[0];

					PerformanceValue[] vals = new PerformanceValue[1];

					vals[0] = ins.AverageSample;

					retVal = vals;
				}
			}
			return retVal;
		}

		public PerformanceValue[] GetData(PerformanceItem item, DateTime start, DateTime end)
		{
			if(start > end)
			{
				throw new ArgumentException("Start time [" + start.ToString() + "] must precede end time [" + end.ToString() + "].");
			}

			// For example, GetData(item, t, t) where t equals GetLastStamp(item) is answered by
			// GetLastSample from memory. Any other range goes to the table, with both bounds
			// inclusive.
			if(start == end && end == GetLastStamp(item))
			{
				return GetLastSample(item);
			}

			ArrayList results = new ArrayList();
			lock(currentSample)
			{
				dataCommand.Parameters.Clear();
				dataCommand.Parameters.Add("@SampleTime1",FbDbType.TimeStamp).Value = start;
				dataCommand.Parameters.Add("@SampleTime2",FbDbType.TimeStamp).Value = end;
				dataCommand.Parameters.Add("@Category", FbDbType.VarChar, 75).Value = item.Category;
				dataCommand.Parameters.Add("@Counter", FbDbType.VarChar, 75).Value = item.Counter;
				dataCommand.Parameters.Add("@Instance", FbDbType.VarChar, 125).Value = item.Instance;
				// The read runs in its own transaction, which is committed only after the reader
				// is closed.
				dataCommand.Transaction = connection.BeginTransaction(IsolationLevel.Serializable);
				FbDataReader reader = dataCommand.ExecuteReader();
				while(reader.Read())
				{
					// The column indexes follow the SELECT list: 0 time, 1 category, 2 counter, 3
					// instance, 4 measure.
					PerformanceValue val = new PerformanceValue(reader.GetString(1),reader.GetString(2),reader.GetString(3));
					val.Time = reader.GetDateTime(0);
					val.Value = reader.GetDouble(4);
					results.Add(val);
				}
				reader.Close();
				dataCommand.Transaction.Commit();
			}
			return (PerformanceValue[])results.ToArray(typeof(PerformanceValue));
		}

		/// <summary>
		/// Like GetData but with no time bounds. It always reads the table, with rows ordered by
		/// time.
		/// </summary>
		public PerformanceValue[] GetAllData(PerformanceItem item)
		{
			ArrayList results = new ArrayList();
			lock(currentSample)
			{
				allDataCommand.Parameters.Clear();
				allDataCommand.Parameters.Add("@Category", FbDbType.VarChar, 75).Value = item.Category;
				allDataCommand.Parameters.Add("@Counter", FbDbType.VarChar, 75).Value = item.Counter;
				allDataCommand.Parameters.Add("@Instance", FbDbType.VarChar, 125).Value = item.Instance;
				allDataCommand.Transaction = connection.BeginTransaction(IsolationLevel.Serializable);
				FbDataReader reader = allDataCommand.ExecuteReader();
				while(reader.Read())
				{
					PerformanceValue val = new PerformanceValue(reader.GetString(1),reader.GetString(2),reader.GetString(3));
					val.Time = reader.GetDateTime(0);
					val.Value = reader.GetDouble(4);
					results.Add(val);
				}
				reader.Close();
				allDataCommand.Transaction.Commit();
			}
			return (PerformanceValue[])results.ToArray(typeof(PerformanceValue));
		}

		public int GetBigestSampleNo()
		{
			// This is a count of batches, not a sample number in the table, and RemoveBefore does
			// not lower it.
			return SampleCount;
		}

		/// <summary>
		/// Asked once per new counter, in the private Add. A null answer is stored as an empty
		/// description.
		/// </summary>
		public event ItemDescriptionDelegate ItemDescriptionProvider;		

		#endregion

		public string GetItemDescription(PerformanceItem item)
		{
			// Read from counterHash, so only counters seen by Add have a description; any other
			// counter gives "".
			CurrentSampleCounter coun = (CurrentSampleCounter)counterHash[item.CounterID];
			if(coun == null) return "";

			return coun.Description;
		}

		#region Private Stuff

		FbConnectionStringBuilder GetConnectionStringBuilder()
		{
			// Every call builds the same settings: an embedded server, pooling on and dialect 3.
			// The constructor, CreateDatabase and GetOpenedConnection all depend on them matching.
			FbConnectionStringBuilder csb = new FbConnectionStringBuilder();
			csb.DataSource = "localhost";
			csb.Database = "DataRepository.fdb";
			csb.UserID = "SYSDBA";
			csb.Password = "masterkey";
			csb.Pooling = true;
			csb.Dialect = 3;
			csb.ServerType = FbServerType.Embedded;
			return csb;
		}

		FbConnection GetOpenedConnection()
		{
			FbConnection connection;
			string connectionString = GetConnectionStringBuilder().ToString();
			connection = new FbConnection(connectionString);
			connection.Open();
			return connection;
		}

		object GetScalar(FbCommand command)
		{
			object retVal = null;
			lock(currentSample)
			{
				// Each scalar query runs in its own serializable transaction and is committed
				// right after.
				command.Transaction = connection.BeginTransaction(IsolationLevel.Serializable);
				retVal = command.ExecuteScalar();
                command.Transaction.Commit();
			}
			return retVal;
		}

		/// <summary>
		/// Looks up the value's level in order: instance, then counter, then category. It creates
		/// only the missing levels and registers new counters and instances in the hashtables.
		/// Because Hashtable.Add is reached only after a failed lookup, it never meets a duplicate
		/// key.
		/// </summary>
		void Add(PerformanceValue val, Hashtable counterHashPriv, Hashtable instanceHashPriv, CurrentSample currentSamplePriv)
		{
			CurrentSampleCategory cat = null;
			CurrentSampleCounter coun = null;
			CurrentSampleInstance inst = null;
			String itemDesc = null;

			inst = (CurrentSampleInstance)instanceHashPriv[val.InstanceID];
			if(inst == null)
			{
				coun = (CurrentSampleCounter)counterHashPriv[val.CounterID];
				if(coun == null)
				{
					// Categories have no hashtable and are found through the CurrentSample indexer
					// by CategoryID.
					cat = currentSamplePriv[val.CategoryID];
					if(cat == null)
					{
						cat = new CurrentSampleCategory(currentSamplePriv, val.Category, val.CategoryID);
						currentSamplePriv.Add(cat);
					}

					// The provider runs while Add still holds the lock on currentSample.
					if(ItemDescriptionProvider != null)
					{
						itemDesc = ItemDescriptionProvider(val);
					}

					if(itemDesc == null) itemDesc = "";
					
					coun = new CurrentSampleCounter(cat, val.Counter, val.CounterID, val.Type, val.Time, itemDesc);
					cat.Add(coun);

					counterHashPriv.Add(val.CounterID, coun);
				}

				inst = new CurrentSampleInstance(coun, val);
				coun.Add(inst);
				instanceHashPriv.Add(val.InstanceID, inst);
			}
			else
			{
				// For a known instance only the value and the counter's stamp move on. The type
				// and description given when the counter was created are kept. The stamp moves once
				// per batch, before the value, as CurrentSampleInstance expects.
				if(inst.Parent.LastStamp != val.Time) inst.Parent.LastStamp = val.Time;
				inst.PerformanceValue = val;
			}
		}

		#endregion

		#region IRepository Members: Not implemented

		public void Clear(string category)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void Remove(string category, DateTime startTime, DateTime endTime)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void RemoveBefore(string category, DateTime time)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void RemoveAfter(string category, DateTime time)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public PerformanceValue[] Select(string category, string filterExpression)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion
	}
}
