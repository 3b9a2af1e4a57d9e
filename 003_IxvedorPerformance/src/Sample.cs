/*
 * Holds a tree of Sample, category, counter and instance nodes, where each child keeps a link to
 * its parent. Lookups by ID are linear scans of ArrayLists that return the first match or null. An
 * instance builds its PerformanceValue by walking up to the counter and category names and the
 * root Sample's time. GetValues walks the tree for an item, and Clear cascades downward and nulls
 * fields, so a cleared node can no longer be used.
 */
using System;
using System.Collections;
using Ixvedor.Library.Performance;

namespace Ixvedor.Performance
{
	#region SampleInstance

	/// <summary>
	/// Leaf node holding one instance's value. Its parent must be set through the constructor,
	/// because Add does not set it.
	/// </summary>
	public class SampleInstance
	{
		protected SampleCounter _parent;
		protected string _name;
		protected int _id;
		protected double _value;
		
		public SampleInstance(SampleCounter parent, string name, int id, double value)
		{
			this._name = name;
			this._value = value;
			this._parent = parent;
			this._id = id;
		}

		#region Property's

		public SampleCounter Parent
		{
			get{ return this._parent; }
		}

		public string Name
		{
			get{ return this._name; }
		}

		public int Id
		{
			get{ return this._id; }
		}

		public double Value
		{
			get{ return this._value; }
		}

		public PerformanceValue PerformanceValue
		{
			get
			{
				// A new PerformanceValue is built on every get. It needs the full parent chain up
				// to Sample, so after Clear it throws NullReferenceException.
				PerformanceValue ret = new PerformanceValue(this.Parent.Parent.Name,this.Parent.Name,this.Name);
				ret.Time = this.Parent.Parent.Parent.Time;
				ret.Type = this.Parent.Type;
				ret.Value = this.Value;
				return ret;
			}
		}
		#endregion

		/// <summary>
		/// Only the name and parent are dropped; Id and the value stay.
		/// </summary>
		public void Clear()
		{
			this._name = null;
			this._parent = null;
		}
	}

	#endregion

	#region SampleCounter

	public class SampleCounter
	{
		protected SampleCategory _parent;
		protected string _name;
		protected int _id;
		protected ArrayList _instances;
        protected PerformanceItemType _type = PerformanceItemType.Unknown;
		
		public SampleCounter(SampleCategory parent, string name, int id, PerformanceItemType type)
		{
			this._parent = parent;
			this._name = name;
			this._id = id;
			this._type = type;
			this._instances = new ArrayList();
		}

		#region Property's

		public SampleCategory Parent
		{
			get{ return this._parent; }
		}

		public string Name
		{
			get{ return this._name; }
		}

		public int Id
		{
			get{ return this._id; }
		}

		/// <summary>
		/// Linear scan by Id. When IDs repeat, the first instance added wins.
		/// </summary>
		public SampleInstance this[int instanceID]
		{
			get
			{
				foreach(SampleInstance samp in this._instances)
				{
					if(samp.Id == instanceID) return samp;
				}
				return null;
			}		
		}

		public int SampleInstanceCount
		{
			get{ return this._instances.Count; }
		}

		#endregion

		/// <summary>
		/// Neither duplicate IDs nor the instance's parent are checked.
		/// </summary>
		public void Add(SampleInstance instance)
		{
			this._instances.Add(instance);
		}

		/// <summary>
		/// The removed instance is not cleared, unlike in SampleCategory.Remove.
		/// </summary>
		public void Remove(int instanceID)
		{
			SampleInstance instance = this[instanceID];
			if(instance != null)
				this._instances.Remove(instance);
		}

		/// <summary>
		/// Nulls _instances, so a later Add, indexer use or count on this counter throws.
		/// </summary>
		public void Clear()
		{
			this._parent = null;
			this._name = null;
			foreach(SampleInstance samp in this._instances)
			{
				samp.Clear();
			}
			this._instances.Clear();
			this._instances = null;		
		}

		public SampleInstance[] SampleInstances
		{
			get
			{
				// Returns a new array, so changes to the list do not affect arrays already handed
				// out.
				return (SampleInstance[])this._instances.ToArray(typeof(SampleInstance));
			}
		}

        public PerformanceItemType Type
		{
			get
			{
				return this._type;
			}
		}
	}
	#endregion

	#region SampleCategory

	public class SampleCategory
	{
		protected Sample _parent;
		protected string _name;
		protected int _id;
		protected ArrayList _counters;

		public SampleCategory(Sample parent, string name,int id)
		{
			this._parent = parent;
			this._name = name;
			this._id = id;
			this._counters = new ArrayList();
		}

		#region Property's

		public Sample Parent
		{
			get{ return this._parent; }
		}

		public string Name
		{
			get{ return this._name; }
		}

		public int Id
		{
			get{ return this._id; }
		}

		/// <summary>
		/// Linear scan by Id that returns the first match or null.
		/// </summary>
		public SampleCounter this[int counterID]
		{
			get
			{
				foreach(SampleCounter counter in this._counters)
				{
					if(counter.Id == counterID) return counter;
				}
				return null;
			}		
		}

		public int SampleCounterCount
		{
			get{ return this._counters.Count; }
		}

		#endregion

		public void Add(SampleCounter counter)
		{
			this._counters.Add(counter);
		}

		/// <summary>
		/// The removed counter is cleared first, which also clears its instances.
		/// </summary>
		public void Remove(int counterID)
		{
			SampleCounter counter = this[counterID];
			if(counter != null)
			{
				counter.Clear();
				this._counters.Remove(counter);
			}
		}

		public void Clear()
		{
			this._parent = null;
			this._name = null;
			foreach(SampleCounter counter in this._counters)
			{
				counter.Clear();
			}
			this._counters.Clear();
			this._counters = null;		
		}

		public SampleCounter[] SampleCounters
		{
			get
			{
				return (SampleCounter[])this._counters.ToArray(typeof(SampleCounter));
			}
		}
	}

	#endregion

	#region Sample

	/// <summary>
	/// Root of the tree. Its Time is the stamp given to every value built from its instances.
	/// </summary>
	public class Sample
	{
		protected ArrayList _categories;
		protected DateTime _time;

		/// <summary>
		/// Time stays at DateTime.MinValue until it is set.
		/// </summary>
		public Sample()
		{
			this._categories = new ArrayList();
		}

		public Sample(DateTime time) : this()
		{
			this._time = time;
		}

		#region Property's

		public DateTime Time
		{
			get{ return this._time; }
			set{ this._time = value; }
		}

		public SampleCategory this[int categoryID]
		{
			get
			{
				foreach(SampleCategory category in this._categories)
				{
					if(category.Id == categoryID) return category; 
				}
				return null;
			}		
		}

		public int SampleCategoryCount
		{
			get{ return this._categories.Count; }
		}

		#endregion

		public void Add(SampleCategory category)
		{
			this._categories.Add(category);
		}

		public void Remove(int categoryID)
		{
			SampleCategory category = this[categoryID];
			if(category != null)
			{
				category.Clear();
				this._categories.Remove(category);
			}
		}

		public void Clear()
		{
			foreach(SampleCategory cat in this._categories)
			{
				cat.Clear();
			}
			this._categories.Clear();
			this._categories = null;		
		}

		public SampleCategory[] SampleCategories
		{
			get
			{
				return (SampleCategory[])this._categories.ToArray(typeof(SampleCategory));
			}
		}

		/// <summary>
		/// A missing category, counter or specific instance gives an empty array. ALL or ANY gives
		/// one value per instance, in the order they were added.
		/// </summary>
		public PerformanceValue[] GetValues(PerformanceItem item)
		{
			ArrayList retVals = new ArrayList();

			SampleCategory cat = this[item.CategoryID];
			if(cat == null) return new PerformanceValue[0];
			SampleCounter coun = cat[item.CounterID];
			if(coun == null) return new PerformanceValue[0];

			if(!Sample.GenericInstance(item))
			{
				SampleInstance inst = coun[item.InstanceID];
				if(inst == null) return new PerformanceValue[0];
				retVals.Add(inst.PerformanceValue);
			}
			else
			{
				SampleInstance[] insts = coun.SampleInstances;
				foreach(SampleInstance inst in insts)
				{
					retVals.Add(inst.PerformanceValue);
				}
			}
			
			return (PerformanceValue[])retVals.ToArray(typeof(PerformanceValue));
		}

		public static bool GenericInstance(PerformanceItem item)
		{
			// True when Instance equals either marker constant, which means every instance of the
			// counter is selected.
			return item.Instance == PerformanceItem.ALL || item.Instance == PerformanceItem.ANY;
		}
	
	}
	#endregion
	
}
