using System;

namespace Ixvedor.Performance
{

	/// <summary>
	/// Holds single performance item's value cound  along with averaga, 
	/// and start and stop stamps. 
	/// Belongs to CurrentSampleCounter object.
	/// </summary>
	public class CurrentSampleInstance
	{
		protected CurrentSampleCounter _parent;
		protected Ixvedor.Library.Performance.PerformanceValue _value;
		protected int _id; 
		protected DateTime _firstStamp; 
		protected double _average; 
		protected long _sampleCount;

		/// <summary>
		/// Starts the running average at the first reading, with a count of one and the first stamp
		/// taken from that reading's time.
		/// </summary>
		public CurrentSampleInstance( CurrentSampleCounter parent, Ixvedor.Library.Performance.PerformanceValue value )
		{
			_parent = parent;
			_value = value;
			_firstStamp = value.Time;
			_average = value.Value;
			_sampleCount = 1;
		}


		public Ixvedor.Library.Performance.PerformanceValue PerformanceValue
		{
			get
			{
				// A clone is returned, so callers can change the result without touching the
				// stored latest value.
				return (Ixvedor.Library.Performance.PerformanceValue)_value.Clone();
			}
			set
			{
				// Both spans come from the parent counter, whose LastStamp the repository moves
				// forward just before this setter runs. preDelta is the time already folded into
				// the average and delta is the new interval. Assigning here without first
				// advancing Parent.LastStamp would weight the new value by the old interval.
				TimeSpan preDelta = Parent.PreviousStamp - Parent.FirstStamp;
				TimeSpan delta = Parent.LastStamp - Parent.PreviousStamp;
				_value = value;
				_sampleCount ++;
				_average = AverageCalculator.AverageValue( _average, preDelta, 
					value.Value, delta, value.Type, _sampleCount );
			}
		}

		public DateTime FirstStamp
		{
			get
			{
				return _firstStamp;
			}
			set
			{
				_firstStamp = value;
			}
		}

		public DateTime LastStamp
		{
			get
			{
				return _value.Time;
			}
		}

		public Ixvedor.Library.Performance.PerformanceValue AverageSample
		{
			get
			{
				// Keeps the latest value's identity fields and time, and puts the running average
				// in place of the value.
				Ixvedor.Library.Performance.PerformanceValue pv = (Ixvedor.Library.Performance.PerformanceValue)_value.Clone();
				pv.Value = _average;
				return pv;
			}
		}
		

		public CurrentSampleCounter Parent
		{
			get
			{
				return _parent;
			}
		}

		public int Id
		{
			get
			{
				// The id comes from the stored value, not from _id, so it is invalid once Clear
				// has nulled the value.
				return _value.InstanceID;
			}
		}

		/// <summary>
		/// Breaks the links to the parent and the value. After this, Id, LastStamp and
		/// PerformanceValue would throw.
		/// </summary>
		public void Clear()
		{
			_parent = null;
			_value = null;
		}
	}


	/// <summary>
	/// Holds a collection of CurrentSampleInstances as well as derived 
	/// performance data. Belongs to CurrentSampleCategory.
	/// </summary>
	public class CurrentSampleCounter
	{
		protected CurrentSampleCategory _parent;
		protected string _name;
		protected int _id;
		protected DateTime _firstStamp;
		protected DateTime _lastStamp;
		protected DateTime _previousStamp;
		protected System.Collections.ArrayList _instances;
		protected string _description;
		protected Ixvedor.Library.Performance.PerformanceItemType _type = Ixvedor.Library.Performance.PerformanceItemType.Unknown;

		/// <summary>
		/// Creates a new instance of the CurrentSampleCounter class.
		/// </summary>
		public CurrentSampleCounter( CurrentSampleCategory parent, string name, int id, Ixvedor.Library.Performance.PerformanceItemType type
			, DateTime time, string description )
		{
			_parent = parent;
			_name = name;
			_id = id;
			_type = type;
			_firstStamp = time;
			_lastStamp = time;
			_previousStamp = time;
			_instances = new System.Collections.ArrayList();
			_description = description;
		}

		/// <summary>
		/// Linear search by instance id; returns null if no instance has that id. With duplicate
		/// ids the first one added wins.
		/// </summary>
		public CurrentSampleInstance this[int instanceID]
		{
			get
			{
				foreach( CurrentSampleInstance instance in _instances )
				{
					if( instance.Id == instanceID )
						return instance;
				}
				return null;
			}
		}

		public int CurrentSampleInstanceCount
		{
			get
			{
				return _instances.Count;
			}
		}

		public void Add(CurrentSampleInstance instance)
		{
			_instances.Add(instance);
		}

		/// <summary>
		/// An unknown id is ignored. A found instance is cleared before it is dropped from the
		/// list.
		/// </summary>
		public void Remove(int instanceID)
		{
			CurrentSampleInstance instance = this[instanceID];
			if( instance != null )
			{
				instance.Clear();
				_instances.Remove(instance);
			}
		}

		/// <summary>
		/// After Clear the instance list is null, so any further Add, lookup or count on this
		/// counter would throw.
		/// </summary>
		public void Clear()
		{
			_parent = null;
			_name = null;
			foreach( CurrentSampleInstance instance in _instances )
			{
				instance.Clear();
			}
			_instances.Clear();
			_instances = null;
		}

		/// <summary>
		/// Returns a copy, so callers can enumerate it while the live list changes.
		/// </summary>
		public CurrentSampleInstance[] CurrentSampleInstances
		{
			get
			{
				return (CurrentSampleInstance[])_instances.ToArray(typeof(CurrentSampleInstance));
			}
		}

		public DateTime FirstStamp
		{
			get
			{
				return _firstStamp;
			}
			set
			{
				_firstStamp = value;
			}
		}

		public DateTime LastStamp
		{
			get
			{
				return _lastStamp;
			}
			// Setting LastStamp shifts the old value into PreviousStamp. Each call therefore
			// counts as one sampling step, and setting the same time twice makes the next delta
			// zero.
			set
			{
				_previousStamp = _lastStamp;
				_lastStamp = value;
			}
		}

		public DateTime PreviousStamp
		{
			get
			{
				return _previousStamp;
			}
			set
			{
				_previousStamp = value;
			}
		}
		

		public CurrentSampleCategory Parent
		{
			get
			{
				return _parent;
			}
		}

		public int Id
		{
			get
			{
				return _id;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public Ixvedor.Library.Performance.PerformanceItemType PerformanceItemType
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// Resets the start of the averaging window for the counter and every instance under it,
		/// after older data was removed.
		/// </summary>
		public void SetFirstStamp( DateTime time )
		{
			_firstStamp = time;
			foreach( CurrentSampleInstance instance in _instances )
			{
				instance.FirstStamp = time;
			}
		}
		
		public string Description
		{
			get
			{
				return _description;
			}
		}
	}


	/// <summary>
	/// Holds a collection of CurrentSampleCounters all sampled at the same time. 
	/// </summary>
	public class CurrentSampleCategory
	{
		protected CurrentSample _parent;
		protected string _name;
		protected int _id;
		protected System.Collections.ArrayList _counters;

		/// <summary>
		/// Creates a new instance of the CurrentSampleCategory class.
		/// </summary>
		public CurrentSampleCategory( CurrentSample parent, string name, int id )
		{
			_parent = parent;
			_name = name;
			_id = id;
			_counters = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Linear search by counter id; returns null when there is no match.
		/// </summary>
		public CurrentSampleCounter this[int counterID]
		{
			get
			{
				foreach( CurrentSampleCounter counter in _counters )
				{
					if( counter.Id == counterID )
						return counter;
				}
				return null;
			}
		}

		public int CurrentSampleCounterCount
		{
			get
			{
				return _counters.Count;
			}
		}

		public void Add(CurrentSampleCounter counter)
		{
			_counters.Add(counter);
		}

		public void Remove(int counterID)
		{
			CurrentSampleCounter counter = this[counterID];
			if( counter != null )
			{
				counter.Clear();
				_counters.Remove(counter);
			}
		}

		public void Clear()
		{
			_parent = null;
			_name = null;
			foreach( CurrentSampleCounter counter in _counters )
			{
				counter.Clear();
			}
			_counters.Clear();
			_counters = null;
		}

		public CurrentSampleCounter[] CurrentSampleCounters
		{
			get
			{
				return (CurrentSampleCounter[])_counters.ToArray(typeof(CurrentSampleCounter));
			}
		}

		public CurrentSample Parent
		{
			get
			{
				return _parent;
			}
		}

		public int Id
		{
			get
			{
				return _id;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		/// <summary>
		/// Only the counters are updated; the category keeps no stamp of its own.
		/// </summary>
		public void SetFirstStamp( DateTime time )
		{
			foreach( CurrentSampleCounter ctr in _counters )
			{
				ctr.SetFirstStamp(time);
			}
		}
	}


	/// <summary>
	/// Holds latest sample. A "sample" in this context is a tree structure of all PerformanceItems 
	/// arranged by Category, Counter and Instance. Grouping according to category, counter
	/// and instance makes aggregation of values very easy. The main purpose of this class is
	/// to keep track of values between samplings and calculate time weighted averages. 
	/// </summary>
	public class CurrentSample
	{
		protected System.Collections.ArrayList _categories;
		protected DateTime _firstStamp; 
		protected DateTime _lastStamp; 

		/// <summary>
		/// Initialize a new instance of the CurrentSample class.
		/// </summary>
		public CurrentSample()
		{
			// MinValue marks "nothing sampled yet". The LastStamp setter uses it to take the first
			// stamp once.
			_categories = new System.Collections.ArrayList();
			_firstStamp = DateTime.MinValue;
			_lastStamp = DateTime.MaxValue;
		}

		/// <summary>
		/// Gets the CurrentSampleCategory with the specified CategoryID from the sample.
		/// Null is returned if no CurrentSampleCategory can be found.
		/// </summary>
		public CurrentSampleCategory this[int categoryID]
		{
			get
			{
				foreach( CurrentSampleCategory category in _categories )
				{
					if( category.Id == categoryID )
						return category;
				}
				return null;
			}
		}

		public int CurrentSampleCategoryCount
		{
			get
			{
				return _categories.Count;
			}
		}

		public void Add(CurrentSampleCategory category)
		{
			_categories.Add(category);
		}

		public void Remove(int categoryID)
		{
			CurrentSampleCategory category = this[categoryID];
			if( category != null )
			{
				category.Clear();
				_categories.Remove(category);
			}
		}

		/// <summary>
		/// Leaves _categories null, so this sample cannot be used afterwards.
		/// </summary>
		public void Clear()
		{
			foreach( CurrentSampleCategory category in _categories )
			{
				category.Clear();
			}
			_categories.Clear();
			_categories = null;
		}

		public CurrentSampleCategory[] CurrentSampleCategories
		{
			get
			{
				return (CurrentSampleCategory[])_categories.ToArray(typeof(CurrentSampleCategory));
			}
		}

		public DateTime FirstStamp
		{
			get
			{
				return _firstStamp;
			}
		}

		public DateTime LastStamp
		{
			get
			{
				return _lastStamp;
			}
			set
			{
				// Only the first assignment fixes FirstStamp. After that it stays put, because
				// this class has no setter for it.
				if( _firstStamp == DateTime.MinValue )
					_firstStamp = value;
				_lastStamp = value;
			}
		}
	}


	/// <summary>
	/// Implements a repository for performance values. Abstracts the usage and 
	/// implementation of the collection of performance values.
	/// </summary>
	public class DataRepository : IRepository
	{
		private System.Collections.ArrayList samples;
		//the collection of samples, protected by a synclock
		private CurrentSample currentSample; 
		private System.Collections.Hashtable categoryHash;
		private System.Collections.Hashtable counterHash;
		private System.Collections.Hashtable instanceHash;
		private AverageCalculator avg;
		private ItemDescriptionDelegate _itemDescriptionProvider;

		/// <summary>
		/// Initializes a new instance of the DataRepository.
		/// </summary>
		public DataRepository()
		{
			samples = new System.Collections.ArrayList();	//secured by a synclock
			currentSample = new CurrentSample();			//secured by synclocks around modifications
			categoryHash = new System.Collections.Hashtable();
			counterHash = new System.Collections.Hashtable();
			instanceHash = new System.Collections.Hashtable();
			avg = new AverageCalculator();
		}

		//cleans up afterwards. deletes all the samples and so on
		public void Dispose()
		{
			currentSample.Clear();
			currentSample = null;
			samples.Clear();
			samples = null;
			categoryHash.Clear();
			categoryHash = null;
			counterHash.Clear();
			counterHash = null;
			instanceHash.Clear();
			instanceHash = null;
		}

		/// <summary>
		/// Adds a PerformanceValue array to the DataRepository. It is assumed that all
		/// values are from the same sample.
		/// </summary>
		public void Add( Ixvedor.Library.Performance.PerformanceValue[] valueList )
		{
			// An empty batch is ignored and leaves all stamps and samples as they are. A null
			// array throws.
			if( valueList.Length <= 0 )
				return;

			//update currentSample
			currentSample.LastStamp = valueList[0].Time;
			CurrentSampleCategory category = null;
			CurrentSampleCounter counter = null;
			CurrentSampleInstance instance = null;
			foreach( Ixvedor.Library.Performance.PerformanceValue pvl in valueList )
			{
				string desc = null;
				// Lookups go by instance, counter and category id through flat tables, so these
				// ids must be unique across the whole repository, not just within the parent.
				instance = (CurrentSampleInstance)instanceHash[pvl.InstanceID];
				if( instance == null )
				{
					counter = (CurrentSampleCounter)counterHash[pvl.CounterID];
					if( counter == null )
					{
						category = ((CurrentSampleCategory)categoryHash[pvl.CategoryID]);
						if( category == null )
						{
							category = new CurrentSampleCategory(currentSample, pvl.Category, pvl.CategoryID);
							currentSample.Add(category);
							categoryHash.Add( pvl.CategoryID, category );
						}
						// A description is fetched once, when the counter is first created. A null
						// from the provider is stored as an empty string.
						if( _itemDescriptionProvider != null )
						{
							desc = _itemDescriptionProvider(pvl);
						}
						if( desc == null )
						{
							desc = "";
						}
						counter = new CurrentSampleCounter(category, pvl.Counter, pvl.CounterID, pvl.Type, pvl.Time, desc);
						category.Add(counter);
						counterHash.Add(pvl.CounterID, counter );
					}
					instance = new CurrentSampleInstance(counter, pvl);
					counter.Add(instance);
					instanceHash.Add(pvl.InstanceID, instance );
				}
				else
				{
					// The counter's stamp must be moved forward, once per batch, before the value is
					// assigned, because the instance's average setter reads the counter's previous
					// and last stamps.
					if( instance.Parent.LastStamp != pvl.Time )
						instance.Parent.LastStamp = pvl.Time;
					instance.PerformanceValue = pvl;//updates average values
				}

			}
			//make a new sample if the currentSample contains a new sample
			lock( samples.SyncRoot )
			{
				int lastI = samples.Count - 1;
				TimeSpan deltaTime = new TimeSpan( 0, 0, 0, 10 );//10 secs
				if( lastI >= 0 )
				{
					Sample sampl = (Sample)samples[lastI];
					deltaTime = currentSample.LastStamp - sampl.Time;
				}
				//we assume that a new sample occurs at least every ten seconds
				if( deltaTime.TotalMilliseconds >= 10000.0 || lastI < 0 )
				{
					samples.Add( CurrentToSample() );
				}
			}
			System.Threading.Thread.MemoryBarrier();
		}


		/// <summary>
		/// Gets an array of resent performance values. If item.Instance is of type
		/// PerformanceValue.PERFORMANCE_VALUE_DATA_TYPE_TOTAL
		/// or PerformanceValue.PERFORMANCE_VALUE_DATA_TYPE_AVERAGE all 
		/// available instance counters are returned. Else only one counter is returned.
		/// </summary>
		public Ixvedor.Library.Performance.PerformanceValue[] GetLastSample( Ixvedor.Library.Performance.PerformanceItem item )
		{
			//must be a generic item
			if( Sample.GenericInstance( item ) )
			{
				System.Collections.ArrayList values = new System.Collections.ArrayList();
				CurrentSampleCounter counter = (CurrentSampleCounter)counterHash[item.CounterID];
				if( counter == null )
				{
					return new Ixvedor.Library.Performance.PerformanceValue[0];
				}
				CurrentSampleInstance[] instances = counter.CurrentSampleInstances;
				foreach( CurrentSampleInstance instance in instances )
				{
					values.Add( instance.PerformanceValue );
				}
				return (Ixvedor.Library.Performance.PerformanceValue[])values.ToArray(typeof(Ixvedor.Library.Performance.PerformanceValue));
			}
			else
			{
				//must be a specific instance
				CurrentSampleInstance instance = (CurrentSampleInstance)instanceHash[item.InstanceID];
				if( instance == null )
				{
					//no sample were found
					return new Ixvedor.Library.Performance.PerformanceValue[0];
				}
				else
				{
					//return a single value array
					Ixvedor.Library.Performance.PerformanceValue[] rowVals = new Ixvedor.Library.Performance.PerformanceValue[1];
					rowVals[0] = instance.PerformanceValue;
					return rowVals;
				}
			}
		}

		/// <summary>
		/// Clears the content of the DataRepository for data belonging to the
		/// category. 
		/// </summary>
		public void Clear( string category )
		{
			// The category id is computed from the name, not looked up, so a name that was never
			// added simply removes nothing.
			int categoryId = GetCategoryIDByName( category );
			//remove the category from all samples
			lock( samples.SyncRoot )
			{
				foreach( Sample sampl in samples )
				{
					sampl.Remove( categoryId );
				}
			}
			//drop the category's lookups, so that its values can be added again
			CurrentSampleCategory cat = (CurrentSampleCategory)categoryHash[categoryId];
			if( cat != null )
			{
				foreach( CurrentSampleCounter coun in cat.CurrentSampleCounters )
				{
					foreach( CurrentSampleInstance inst in coun.CurrentSampleInstances )
						instanceHash.Remove( inst.Id );
					counterHash.Remove( coun.Id );
				}
				categoryHash.Remove( categoryId );
			}
			//clear the currentSample of the category
			currentSample.Remove( categoryId );
		}

		/// <summary>
		/// Clears the content of the specified category within the time span.
		/// </summary>
		public void Remove( string category, DateTime startTime, DateTime endTime )
		{
			int categoryId = GetCategoryIDByName( category );
			// last ends up as the earliest surviving snapshot time that lies outside the removed
			// range, or the current last stamp if none survive. That time becomes the category's
			// new averaging start.
			DateTime last = currentSample.LastStamp;
			//set samples to only hold information for the category
			lock( samples.SyncRoot )
			{
				foreach( Sample sampl in samples )
				{
					// Both ends of the range are inclusive.
					if( startTime <= sampl.Time && sampl.Time <= endTime )
					{
						sampl.Remove( categoryId );
					}
					else if( last > sampl.Time )
					{
						last = sampl.Time;
					}
				}
			}
			CurrentSampleCategory cat = currentSample[categoryId];
			if( cat != null )
			{
				cat.SetFirstStamp( last );
			}
		}

		/// <summary>
		/// Clears the content of the specified category before the specified time.
		/// </summary>
		public void RemoveBefore( string category, DateTime time )
		{
			int categoryId = GetCategoryIDByName( category );
			DateTime last = currentSample.LastStamp;
			//set samples to only hold information for the category
			lock( samples.SyncRoot )
			{
				foreach( Sample sampl in samples )
				{
					if( sampl.Time <= time )
					{
						sampl.Remove( categoryId );
					}
					else if( last > sampl.Time )
					{
						last = sampl.Time;
					}
				}
			}
			CurrentSampleCategory cat = currentSample[categoryId];
			if( cat != null )
			{
				cat.SetFirstStamp( last );
			}
		}

		/// <summary>
		/// Clears the content of the DataRepository before the specified time
		/// for all categories.
		/// </summary>
		public void RemoveBefore( DateTime time )
		{
			DateTime last = currentSample.LastStamp;
			System.Collections.ArrayList remList = new System.Collections.ArrayList();
			//identify the samples to remove
			lock( samples.SyncRoot )
			{
				foreach( Sample sampl in samples )
				{
					if( sampl.Time <= time )
					{
						remList.Add( sampl );
					}
					else if( last > sampl.Time )
					{
						last = sampl.Time;
					}
				}
				//remove these samples
				foreach( Sample remSampl in remList )
				{
					samples.Remove( remSampl );
				}
			}
			//update all currentSamples with new first time
			CurrentSampleCategory[] cats = currentSample.CurrentSampleCategories;
			foreach( CurrentSampleCategory cat in cats )
			{
				cat.SetFirstStamp( last );
			}
		}

		/// <summary>
		/// Clears the content of the specified category at or after the specified time.
		/// </summary>
		/// <param name="category"></param>
		/// <param name="time"></param>
		public void RemoveAfter( string category, DateTime time )
		{
			int categoryId = GetCategoryIDByName( category );
			DateTime last = currentSample.LastStamp;
			//set samples to only hold information for the category
			lock( samples.SyncRoot )
			{
				foreach( Sample sampl in samples )
				{
					// The bound is inclusive, so a snapshot exactly at time is removed.
					if( sampl.Time >= time )
					{
						sampl.Remove( categoryId );
					}
					else if( last > sampl.Time )
					{
						last = sampl.Time;
					}
				}
			}
			CurrentSampleCategory cat = currentSample[categoryId];
			if( cat != null )
			{
				cat.SetFirstStamp( last );
			}
		}

		/// <summary>
		/// Gets the time of the first occurring value for the specified item.
		/// </summary>
		public DateTime GetFirstStamp( Ixvedor.Library.Performance.PerformanceItem item )
		{
			if( Sample.GenericInstance( item ) )
			{
				CurrentSampleCounter counter = (CurrentSampleCounter)counterHash[item.CounterID];
				if( counter == null )
				{
					// MinValue and MaxValue in these getters mean "unknown item", not a real time.
					return DateTime.MinValue;
				}
				return counter.FirstStamp;
			}
			else
			{
				CurrentSampleInstance instance = (CurrentSampleInstance)instanceHash[item.InstanceID];
				if( instance == null )
				{
					return DateTime.MinValue;
				}
				return instance.FirstStamp;
			}
		}

		/// <summary>
		/// Gets the last stamp of a performance value for an Item.
		/// </summary>
		public DateTime GetLastStamp( Ixvedor.Library.Performance.PerformanceItem item )
		{
			if( Sample.GenericInstance( item ) )
			{
				CurrentSampleCounter counter = (CurrentSampleCounter)counterHash[item.CounterID];
				if( counter == null )
				{
					return DateTime.MaxValue;
				}
				return counter.LastStamp;
			}
			else
			{
				CurrentSampleInstance instance = (CurrentSampleInstance)instanceHash[item.InstanceID];
				if( instance == null )
				{
					return DateTime.MaxValue;
				}
				return instance.LastStamp;
			}
		}

		public DateTime GetFirstStamp()
		{
			return currentSample.FirstStamp;
		}

		public DateTime GetLastStamp()
		{
			return currentSample.LastStamp;
		}


		/// <summary>
		/// Gets all performance values accross time for the specified PerformanceItem.
		/// </summary>
		public Ixvedor.Library.Performance.PerformanceValue[] GetData(
			Ixvedor.Library.Performance.PerformanceItem item, DateTime start, DateTime end )
		{
			// Equal start and end is allowed and returns only snapshots taken at exactly that
			// time.
			if( start > end )
			{
				throw new ArgumentException("Start time [" + start.ToString() + "] must precede end time [" + end.ToString() + "].");
			}

			System.Collections.ArrayList retVals = new System.Collections.ArrayList();
			lock( samples.SyncRoot )
			{
				foreach( Sample sampl in samples )
				{
					//we might skip this sample....
					if( start > sampl.Time )
						continue;
					//we might throw away the rest of the samples
					if( sampl.Time > end )
						break;
					Ixvedor.Library.Performance.PerformanceValue[] vals = sampl.GetValues( item );
					if( vals.Length > 0 )
					{
						retVals.AddRange( vals );
					}
				}
			}
			return (Ixvedor.Library.Performance.PerformanceValue[])retVals.ToArray(typeof(Ixvedor.Library.Performance.PerformanceValue));
		}

		/// <summary>
		/// Gets all collected performance values for the specified PerformanceItem.
		/// </summary>
		public Ixvedor.Library.Performance.PerformanceValue[] GetAllData( Ixvedor.Library.Performance.PerformanceItem item )
		{
			System.Collections.ArrayList retVals = new System.Collections.ArrayList();
			lock( samples.SyncRoot )
			{
				foreach( Sample sampl in samples )
				{
					Ixvedor.Library.Performance.PerformanceValue[] vals = sampl.GetValues( item );
					if( vals.Length > 0 )
					{
						retVals.AddRange( vals );
					}
				}
			}
			return (Ixvedor.Library.Performance.PerformanceValue[])retVals.ToArray(typeof(Ixvedor.Library.Performance.PerformanceValue));
		}

		/// <summary>
		/// Gets the time weighted performance values accross time for the specified PerformanceItem.
		/// Used for counters.
		/// </summary>
		public Ixvedor.Library.Performance.PerformanceValue[] GetAverageData( Ixvedor.Library.Performance.PerformanceItem item )
		{
			//must be a generic item
			if( Sample.GenericInstance( item ) )
			{
				System.Collections.ArrayList values = new System.Collections.ArrayList();
				CurrentSampleCounter counter = (CurrentSampleCounter)counterHash[item.CounterID];
				if( counter == null )
				{
					return new Ixvedor.Library.Performance.PerformanceValue[0];
				}
				CurrentSampleInstance[] instances = counter.CurrentSampleInstances;
				foreach( CurrentSampleInstance instance in instances )
				{
					values.Add( instance.AverageSample );
				}
				return (Ixvedor.Library.Performance.PerformanceValue[])values.ToArray(typeof(Ixvedor.Library.Performance.PerformanceValue));
			}
			else
			{
				//must be a specific instance
				CurrentSampleInstance instance = (CurrentSampleInstance)instanceHash[item.InstanceID];
				if( instance == null )
				{
					//no sample were found
					return new Ixvedor.Library.Performance.PerformanceValue[0];
				}
				else
				{
					//return a single value array
					Ixvedor.Library.Performance.PerformanceValue[] rowVals = new Ixvedor.Library.Performance.PerformanceValue[1];
					rowVals[0] = instance.AverageSample;
					return rowVals;
				}
			}
		}

		/// <summary>
		/// Makes a database kind of select into specified category.
		/// </summary>
		public Ixvedor.Library.Performance.PerformanceValue[] Select( string category, string filterExpression )
		{
			// Always returns an empty array, whatever the category and filter.
			return new Ixvedor.Library.Performance.PerformanceValue[0];
		}

		/// <summary>
		/// Gets the number of collected samples.
		/// </summary>
		public int GetBigestSampleNo()
		{
			int res = 0;
			lock( samples.SyncRoot )
			{
				res = samples.Count;
				//empty samples are not counted
				foreach( Sample sampl in samples )
				{
					if( sampl.SampleCategoryCount <= 0 )
					{
						res --;//one empty sample is cut off
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Adds an instancemethod for providing descriptions of performance values.
		/// </summary>
		public event ItemDescriptionDelegate ItemDescriptionProvider
		{
			// Synchronized accessors lock on the instance while combining delegates. Add reads the
			// field without that lock.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				_itemDescriptionProvider += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				_itemDescriptionProvider -= value;
			}
		}

		/// <summary>
		/// Implements the GetItemDescription function for the IRepository interface.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public string GetItemDescription( Ixvedor.Library.Performance.PerformanceItem item )
		{
			CurrentSampleCounter counter = (CurrentSampleCounter)counterHash[item.CounterID];
			if( counter == null )
			{
				return "";
			}
			return counter.Description;
		}

		/// <summary>
		/// Calculates a the categoryID for a category name.
		/// </summary>
		private int GetCategoryIDByName( string category )
		{
			// Builds a throwaway item just to derive its category id, so the id rule matches the
			// one used for values.
			return (new Ixvedor.Library.Performance.PerformanceItem( category, "", "" )).CategoryID;
		}

		/// <summary>
		/// Makes a sample out of the acquired performance values.
		/// </summary>
		private Sample CurrentToSample()
		{
			Sample newSampl = new Sample( currentSample.LastStamp );
			CurrentSampleCategory[] cats = currentSample.CurrentSampleCategories;
			foreach( CurrentSampleCategory cat in cats )
			{
				SampleCategory newCat = 
					new SampleCategory( newSampl, cat.Name, cat.Id );
				CurrentSampleCounter[] ctrs = cat.CurrentSampleCounters;
				foreach( CurrentSampleCounter ctr in ctrs )
				{
					SampleCounter newCtr =
						new SampleCounter( newCat, ctr.Name, ctr.Id, ctr.PerformanceItemType );
					CurrentSampleInstance[] insts = ctr.CurrentSampleInstances;
					foreach( CurrentSampleInstance inst in insts )
					{
						SampleInstance newInst = 
							new SampleInstance( newCtr, inst.PerformanceValue.Instance,
							inst.PerformanceValue.InstanceID, inst.PerformanceValue.Value );
						newCtr.Add( newInst );
					}
					newCat.Add( newCtr );
				}
				newSampl.Add( newCat );
			}
			return newSampl;
		}
	}
}
