using Ixvedor.Library.Performance;
namespace Ixvedor.Performance
{
#region CollectorEventArgs Class
	/// <summary>
	/// Holds data associated with events sent from the IPerformanceCollector interface.
	/// One sampling pass; the array can be empty when nothing is tracked or the pass failed.
	/// </summary>
	public class CollectorEventArgs
	{
		private Ixvedor.Library.Performance.PerformanceValue[] data;

		/// <summary>
		/// Initializes a new instance of the CollectorEventArgs class with one Performance Value.
		/// </summary>
		public CollectorEventArgs( Ixvedor.Library.Performance.PerformanceValue val )
		{
			data = new Ixvedor.Library.Performance.PerformanceValue[1];
			data[0] = val;
		}

		/// <summary>
		/// Initializes a new instance of the CollectorEventArgs class with an array of  Performance Value objects.
		/// </summary>
		public CollectorEventArgs( Ixvedor.Library.Performance.PerformanceValue[] val )
		{
			// A null array is stored as is, so Data may return null.
			data = val;
		}

		/// <summary>
		/// Gives the Performance Value array. 
		/// </summary>
		public Ixvedor.Library.Performance.PerformanceValue[] Data
		{
			get
			{
				return data;
			}
		}
		public PerformanceValue[] PerformanceValues
		{
			get{return data;}
		}		
	}
	#endregion


#region CollectorChangedEventArgs Class
	/// <summary>
	/// Holds data associated with events sent from the IPerformanceCollector when
	/// a new collection is created.
	/// Sent after the sampled set changes; CollectedItems holds the full set as it stands after the
	/// change.
	/// </summary>
	public class CollectorChangedEventArgs
	{
		private CollectorOperation operation;
		private Ixvedor.Library.Performance.PerformanceItem[] items;

		/// <summary>
		/// Initializes a new instance of the CollectorChangedEventArgs class.
		/// </summary>
		public CollectorChangedEventArgs( CollectorOperation op, Ixvedor.Library.Performance.PerformanceItem[] items )
		{
			operation = op;
			this.items = items;
		}

		/// <summary>
		/// Gives the type value to the event.
		/// CreatedChange, AddChange and ModifiedChange
		/// </summary>
		public CollectorOperation Operation
		{
			get
			{
				return operation;
			}
		}

		public Ixvedor.Library.Performance.PerformanceItem[] Items
		{
			get
			{
				return items;
			}
		}
		public PerformanceItem[] CollectedItems
		{
			get {return items;}
		}

		public override string ToString()
		{
			return "Operation " + operation;
		}
	}
#endregion
}
