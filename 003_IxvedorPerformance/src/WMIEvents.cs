using Ixvedor.Library;
using Ixvedor.Library.Performance;
namespace Ixvedor.Performance
{
#region CollectorChangedEventArgs Class
	/// <summary>
	/// Sent after the sampled set changes; CollectedItems holds the full set as it stands after the
	/// change.
	/// </summary>
	public class CollectorChangedEventArgs
	{
		private CollectorOperation operation;
		private PerformanceItem[] items;
		public CollectorChangedEventArgs(CollectorOperation oper, PerformanceItem[] items)
		{
			operation = oper;
			this.items = items;
		}
		public PerformanceItem[] CollectedItems
		{
			get {return items;}
		}
		public CollectorOperation Operation
		{
			get {return operation;}
		}
	}
#endregion
#region CollectorErrorArgs Class
	/// <summary>
	/// Carries an error Message raised while collecting or looking up counters.
	/// </summary>
	public class CollectorErrorArgs
	{
		private Message message;
		public CollectorErrorArgs(Message msg)
		{
			message = msg;
		}
		public Message Message
		{
			get {return message;}
		}
	}
#endregion
#region CollectorEventArgs Class
	/// <summary>
	/// One sampling pass; the array can be empty when nothing is tracked or the pass failed.
	/// </summary>
	public class CollectorEventArgs
	{
		private PerformanceValue[] performanceValues;
		public CollectorEventArgs(PerformanceValue[] v)
		{
			performanceValues = v;
		}
		public PerformanceValue[] PerformanceValues
		{
			get{return performanceValues;}
		}		
	}
	#endregion
}
