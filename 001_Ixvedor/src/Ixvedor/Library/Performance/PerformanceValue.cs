using System;

namespace Ixvedor.Library.Performance
{
	/// <summary>
	/// Summary description for PerformanceValue.
	/// </summary>
	public class PerformanceValue : PerformanceItem, ICloneable
	{
		private DateTime	time;
		private double		val;

		public PerformanceValue(String category, string counter) 
			: base(category, counter) 
		{
		}

		public PerformanceValue(String category, string counter, string instance)
			: base(category, counter, instance)
		{
		}

		public DateTime Time
		{
			get{ return time;  }
			set{ time = value; }
		}

		public string Instance
		{
			get{ return instance; }
			set
			{
				// GetHashCode calls instance.GetHashCode, so a null instance would throw there.
				if (value == null) throw (new ArgumentNullException());
				instance = value; 
			}
		}

		public double Value
		{
			get{ return val;  }
			set{ val = value; }
		}

		public override bool Equals(object obj)
		{
			// Identity is category, counter and instance, compared ignoring case. Time and Value
			// are left out, so samples of one counter at different times are equal.
			if (obj == null || !(obj is PerformanceValue)) return false;

			PerformanceValue pv = (PerformanceValue)obj;

			// categories shouldn't be null
			if (String.Compare(category, pv.category, true) != 0)
				return false;

			// counters shouldn't be null
			if (String.Compare(counter, pv.counter, true) != 0)
				return false;

			// now check for instances
			if (String.Compare(instance, pv.instance, true) != 0)
				return false;

			return true;
		}

		public override int GetHashCode()
		{
			// Lower-cased, so values that Equals finds equal ignoring case get the same hash code.
			return counter.ToLower().GetHashCode() + category.ToLower().GetHashCode() + instance.ToLower().GetHashCode();
		}

		public object Clone()
		{
			// String.Copy gives the copy its own strings; time, value and type are carried over.
			PerformanceValue copy = new PerformanceValue(String.Copy(category), 
				String.Copy(counter), String.Copy(instance));
			copy.time = time;
			copy.val = val;
			copy.type = type;
			return copy;
		}
	}
}
