using System;
using System.Collections;

namespace Ixvedor.Library.Performance
{
	/// <summary>
	/// A performance counter identified by its category, counter and instance names, compared
	/// ignoring case.
	/// </summary>
	public class PerformanceItem
	{
		/// <summary>
		/// Every instance of a counter.
		/// </summary>
		public static readonly string ALL = "*";
		/// <summary>
		/// Any instance of a counter; like ALL, it asks for every instance.
		/// </summary>
		public static readonly string ANY = "?";
		/// <summary>
		/// The system's own total instance (_Total or _Global_).
		/// </summary>
		public static readonly string TOTAL = "Total";
		/// <summary>
		/// An empty instance name stands for an item that has no instance.
		/// </summary>
		public static readonly string NO_INSTANCE = "";

		// IDs handed out by name, shared by all items, so equal names give equal IDs and no
		// category, counter and instance share one.
		private static Hashtable ids = new Hashtable();

		protected string category;
		protected string counter;
		protected string instance;
		protected PerformanceItemType type = PerformanceItemType.Unknown;

		public PerformanceItem(string category, string counter)
			: this(category, counter, NO_INSTANCE)
		{
		}

		public PerformanceItem(string category, string counter, string instance)
		{
			if (category == null || counter == null || instance == null) throw (new ArgumentNullException());
			this.category = category;
			this.counter = counter;
			this.instance = instance;
		}

		public string Category
		{
			get{ return category; }
		}

		public string Counter
		{
			get{ return counter; }
		}

		public string Instance
		{
			get{ return instance; }
		}

		public PerformanceItemType Type
		{
			get{ return type;  }
			set{ type = value; }
		}

		public int CategoryID
		{
			get{ return GetID(category); }
		}

		public int CounterID
		{
			get{ return GetID(category + "\\" + counter); }
		}

		public int InstanceID
		{
			get{ return GetID(category + "\\" + counter + "\\" + instance); }
		}

		private static int GetID(string name)
		{
			string key = name.ToLowerInvariant();
			lock (ids)
			{
				if (!ids.ContainsKey(key)) ids.Add(key, ids.Count + 1);
				return (int)ids[key];
			}
		}

		public override string ToString()
		{
			return "\\" + category + "(" + instance + ")\\" + counter;
		}
	}
}
