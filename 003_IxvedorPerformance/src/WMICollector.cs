/*
 * Collects values from System.Diagnostics performance counters on a low-priority background thread
 * and reports them through the collector events declared here. WMICollector keeps a table from
 * category name to WMICategoryCollector, guarded by its SyncRoot. Each pass of the thread walks
 * that table, raises CollectorEvent with the combined values and waits CollectionInterval seconds
 * or until WakeUp. WMIInstances translates between the library's instance names and system names
 * such as _Total and _Global_. WMICounterCollector follows one counter across instances, reads
 * each through a WMIInstanceCollector, and computes a total itself when the category has none.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using Ixvedor.Library;
using Ixvedor.Library.Performance;
namespace Ixvedor.Performance
{
	/// <summary>
	/// Handlers for value and error events receive the ICollector itself as sender.
	/// </summary>
	public delegate void CollectorChangedEventHandler(object sender, CollectorChangedEventArgs args);
	public delegate void CollectorErrorHandler(ICollector sender, CollectorErrorArgs args);
	public delegate void CollectorEventHandler(ICollector sender, CollectorEventArgs args);
	/// <summary>
	/// Implementation of ICollector that collects performance values
	/// from the WMI.
	/// </summary>
	public class WMICollector : ICollector
	{
		private Thread colThread;
		/// <summary>
		/// Maps category name to WMICategoryCollector. Every access locks SyncRoot, and the
		/// collection pass holds that lock for its whole walk.
		/// </summary>
		private Hashtable categories;
		private AutoResetEvent wakeUp;
		private int collectionInterval = 60;
		/// <summary>
		/// Set by Stop, checked by the loop after each wait, and cleared by the thread on exit,
		/// which Stop polls for.
		/// </summary>
		private volatile bool stopNow;
		/// <summary>
		/// The thread is created here and started by Start, which makes a new one once it has
		/// finished.
		/// </summary>
		public WMICollector()
		{
			categories = new Hashtable();
			wakeUp = new AutoResetEvent(false);
			colThread = new Thread(new ThreadStart(Collect));
			colThread.Priority = ThreadPriority.Lowest;
			colThread.Name = "WMI Collector";
		}
		#region ICollector Members

		public event CollectorEventHandler CollectorEvent;
		public event CollectorErrorHandler CollectorError;
		public event CollectorChangedEventHandler CollectorChanged;

		public Message Start()
		{
			if (!colThread.IsAlive)
			{
				// A thread that has finished cannot be started again, so a new one takes its place.
				if (colThread.ThreadState != System.Threading.ThreadState.Unstarted)
				{
					colThread = new Thread(new ThreadStart(Collect));
					colThread.Priority = ThreadPriority.Lowest;
					colThread.Name = "WMI Collector";
				}
				colThread.Start();
			}
			return Message.OK_MESSAGE;
		}

		/// <summary>
		/// Blocks until the collector loop clears stopNow on its way out; returns at once when the
		/// thread does not run.
		/// </summary>
		public Message Stop()
		{
			// Set before the signal, so the woken loop exits at its while test instead of
			// collecting again.
			stopNow = true;
			wakeUp.Set();
			while(stopNow && colThread.IsAlive)
			{
				Thread.Sleep(50);
			}
			// Cleared again so that a stop which found no running thread does not end the next
			// Start's loop after one pass.
			stopNow = false;
			return Message.OK_MESSAGE;
		}

		public Message Suspend()
		{
			try
			{
				// Thread.Suspend throws when the thread is not running, for example before Start;
				// the exception is returned as an error Message.
				colThread.Suspend();
			}
			catch (Exception ex)
			{
				return new Message(ex, Message.ERROR);
			}
			return Message.OK_MESSAGE;
		}

		public Message Resume()
		{
			try
			{
				colThread.Resume();
			}
			catch (Exception ex)
			{
				return new Message(ex, Message.ERROR);	
			}
			return Message.OK_MESSAGE;
		}

		public bool WakeUp()
		{
			// The AutoResetEvent releases one wait and resets; a Set while no pass is waiting
			// makes the next wait return at once.
			wakeUp.Set();
			return true;
		}
    /// <summary>
    /// Sets the frequency of data collection in seconds.
    /// </summary>
    public int CollectionInterval
		{
			get {return collectionInterval;}
			set 
			{
				collectionInterval = value;
        
        // If thread is running then wake it up to apply changes.
				if (colThread.ThreadState != System.Threading.ThreadState.Unstarted)
				{
					WakeUp();
				}
			}
		}

    /// <summary>
    /// Retrieves a collection of all items collected by this ICollector.
    /// </summary>
    /// <returns>Array of items.</returns>
		public PerformanceItem[] GetItems()
		{
			ArrayList items = new ArrayList();
			// Items come from each category collector in Hashtable order, not in the order they
			// were added.
			lock (categories.SyncRoot)
			{
				foreach(WMICategoryCollector c in categories.Values)
				{
					items.AddRange(c.GetPerformanceItems());
				}
			}
			return (PerformanceItem[]) items.ToArray(typeof(PerformanceItem));			
		}
    /// <summary>
    /// Sets items for this ICollector.
    /// Overrides current settings.
    /// </summary>
    /// <param name="newItems">Array of new items to be collected.</param>
		public void SetItems(PerformanceItem[] newItems)
		{
			Exception exception = null;
			lock(categories.SyncRoot)
			{
				// The table is cleared and refilled under one lock, so the collection thread never
				// walks a half-built set.
				categories.Clear();
				foreach(PerformanceItem pi in newItems)
				{
					if (pi != null)
					{
						try
						{
							AddItemInternal(pi);
							// Raised after each added item while the lock is still held, so
							// handlers run inside it; the nested GetItems re-enters the same
							// monitor.
							if (CollectorChanged != null)
							{
								CollectorChanged(this, new CollectorChangedEventArgs(CollectorOperation.SetItems, GetItems()));
							}
						}
						catch(Exception e)
						{
							// A failing item is skipped and the rest still load. Only the last
							// exception is kept, and it is reported once after the lock is
							// released.
							exception = e;
						}
					}
				}
			}
			if (exception != null)
			{
				if (CollectorError != null) CollectorError(this, new CollectorErrorArgs(new Message(exception, Message.ERROR)));
			}
		}

    /// <summary>
    /// Adds item to collected items.
    /// </summary>
    /// <param name="item">Item to be added.</param>
		public void AddItem(PerformanceItem item)
		{
			if (item == null)
				return;
			try
			{
				// Only the table update is locked; the changed event carries a fresh item list
				// taken after release.
				lock(categories.SyncRoot)
				{
					AddItemInternal(item);
				}
				if (CollectorChanged != null)
				{
					CollectorChanged(this, new CollectorChangedEventArgs(CollectorOperation.SetItems, GetItems()));
				}
			}
			catch(Exception ex)
			{
				// Any failure, including one from creating the counter reader, is reported as a
				// counter missing from this system, and the item is not collected.
				Message message = new Message("Counter " + item.ToString() + " used in current skin\ndoes not exist on this system and will not be collected.", 
                      ex, Message.ERROR, Message.NO_CODE);
				if (CollectorError != null) CollectorError(this, new CollectorErrorArgs(message));
			}
		}
    /// <summary>
    /// Remove item item from collected items.
    /// </summary>
    /// <param name="item">Item to be removed.</param>
		public void RemoveItem(PerformanceItem item)
		{
			if (item == null)
				return;
			WMICategoryCollector pcc;
			lock(categories.SyncRoot)
			{
				// An item whose category is not in the table is ignored, and CollectorChanged is
				// still raised below.
				pcc = (WMICategoryCollector) categories[item.Category];
				if (pcc != null)
				{
					pcc.RemovePerformanceItem(item);
				}
			}
			if (CollectorChanged != null)
			{
				CollectorChanged(this, new CollectorChangedEventArgs(CollectorOperation.RemoveItem, GetItems()));
			}
		}

    /// <summary>
    /// Removes all items previous collected by ICollector.
    /// </summary>
		public void RemoveAllItems()
		{
			lock(categories.SyncRoot)
			{
				categories.Clear();
			}
			if (CollectorChanged != null)
			{
				CollectorChanged(this, new CollectorChangedEventArgs(CollectorOperation.RemoveAllItems, GetItems()));
			}
		}

    /// <summary>
    /// Check if ICollector collects this item.
    /// </summary>
    /// <param name="item">The item to be checked.</param>
    /// <returns>True if ICollector collects this item,
    /// false otherwise.</returns>
		public bool Contains(PerformanceItem item)
		{
			if (item == null)
				return false;
			lock(categories.SyncRoot)
			{
				WMICategoryCollector pcc = (WMICategoryCollector) categories[item.Category];
				if (pcc == null)
					return false;
				return pcc.Contains(item);
			}
		}
    /// <summary>
    /// Retrieves all categories for this system.
    /// </summary>
    /// <returns>Array of category names in string format.</returns>
		public string[] GetCategories()
		{
			try
			{
				PerformanceCounterCategory[] cats = PerformanceCounterCategory.GetCategories();
				string[] names = new string[cats.Length];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = cats[i].CategoryName;
				}
				return names;
			}
			catch(Exception e)
			{
				if (CollectorError != null) CollectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
				return new string[0];
			}
		}
    /// <summary>
    /// Retrieves all counters for a categegory.
    /// </summary>
    /// <param name="category">Counter category.</param>
    /// <returns>Array of counter names.</returns>
		public string[] GetCounters(string category)
		{
			try
			{
				PerformanceCounterCategory pcc = new PerformanceCounterCategory(category);
				string[] instanceNames = pcc.GetInstanceNames();
				PerformanceCounter[] counters;
				// Listing the counters of a multi-instance category needs an instance name, so the
				// names for the first instance stand for the whole category.
				if (instanceNames.Length > 0)
				{
					counters = pcc.GetCounters(instanceNames[0]);
				}
				else
				{
					counters = pcc.GetCounters();
				}
				string[] names = new string[counters.Length];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = counters[i].CounterName;
				}
				return names;
			}
			catch(Exception e)
			{
				if (CollectorError != null) CollectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
				return new string[0];
			}
		}
    /// <summary>
    /// Retrieves one instance for each instanceType for the category.
    /// </summary>
    /// <param name="categoryName">Counter category.</param>
    /// <returns>Array of instance names.</returns>
		public string[] GetInstanceNames(string categoryName)
		{
			try
			{
				return WMIInstances.GetInstanceNames(categoryName);
			}
			catch(Exception e)
			{
				if (CollectorError != null) CollectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
			}
			return new string[0];
		}
    /// <summary>
    /// Retrieves all possible instances for a category.
    /// </summary>
    /// <param name="category">Counter category.</param>
    /// <returns>Array of instance names.</returns>
		public string[] GetAllInstanceNames(string category)
		{
			try
			{
				return WMIInstances.GetAllInstanceNames(category);
			}
			catch(Exception e)
			{
				if (CollectorError != null) CollectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
			}
			return new string[0];
		}

    /// <summary>
    /// Returns an empty description.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
		public string GetDescription(PerformanceItem item)
		{
			return "";
		}
    /// <summary>
    /// Forces collection in separate thread.
    /// </summary>
		public void ForceCollect()
		{
			WakeUp();
		}
		#endregion
		#region Private Members
    /// <summary>
    /// Method used as collector thread function.
    /// </summary>
		private void Collect()
		{
			// One list is reused across passes and cleared at the start of each.
			ArrayList valueList = new ArrayList();
			do
			{
				valueList.Clear();
				DateTime time = DateTime.Now;
				try
				{
					// The pass holds the table lock throughout, so item changes wait until it
					// ends.
					lock(categories.SyncRoot)
					{
						foreach(WMICategoryCollector pcc in categories.Values)
						{
							valueList.AddRange(pcc.Collect(time));
						}
					}
				}
				catch(Exception e)
				{
					// A category that throws ends the walk for this pass, but values already
					// gathered from earlier categories are still raised below.
					if (CollectorError != null) CollectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
				}
				if (CollectorEvent != null)
				{
					// Raised every pass outside the lock, with an empty array when nothing was
					// collected.
					CollectorEvent(this, new CollectorEventArgs((PerformanceValue[]) valueList.ToArray(typeof(PerformanceValue))));
				}
				// Converts seconds to milliseconds, so the default 60 waits 60000 ms unless WakeUp
				// or Stop cuts it short.
				wakeUp.WaitOne(CollectionInterval*1000, false);
			}
			while(!stopNow);
			stopNow = false;
		}

    /// <summary>
    /// Implementation of AddItemInternal.
    /// </summary>
    /// <param name="item">The item to be added.</param>
		private void AddItemInternal(PerformanceItem item)
		{
			// The caller must hold categories.SyncRoot. The first item of a category creates that
			// category's collector, and later items join it.
			WMICategoryCollector pcc = (WMICategoryCollector) categories[item.Category];
			if (pcc == null)
			{
				pcc = new WMICategoryCollector(item.Category);
				categories.Add(item.Category, pcc);
			}
			pcc.AddPerformanceItem(item);
		}
		#endregion
	}
}
namespace Ixvedor.Performance {

	using System;
	using System.Collections;
	using System.Diagnostics;
	using Ixvedor.Library.Performance;
	using Ixvedor.Library;

	/// <summary>
	/// Static helpers that map library instance names to system instance names and back, convert
	/// counter types and list a category's instances.
	/// </summary>
	internal class WMIInstances {

		public static readonly string TOTAL_INSTANCE = "_Total";
		public static readonly string GLOBAL_INSTANCE = "_Global_";
		public static readonly string NO_INSTANCE = "";

		public WMIInstances() {}

		public static string InstanceToWMIInstance(string category, string instance) {
			PerformanceCounterCategory wmiCategory = new PerformanceCounterCategory(category);
			return InstanceToWMIInstance(wmiCategory, instance);
		}

		public static string InstanceToWMIInstance(PerformanceCounterCategory category, string instance) {
			// Comparisons here are case-sensitive. TOTAL becomes _Global_ when the category has
			// that instance, and _Total otherwise, without checking that _Total exists.
			if (string.Compare(instance, PerformanceItem.NO_INSTANCE, false) == 0) {
				return (NO_INSTANCE);
			} else if (string.Compare(instance, PerformanceItem.TOTAL, false) == 0) {
				if (category.InstanceExists(GLOBAL_INSTANCE)) {
					return (GLOBAL_INSTANCE);
				} else {
					return (TOTAL_INSTANCE);
				}
			} else {
				return instance;
			}
		}

		/// <summary>
		/// Both _Total and _Global_ map back to TOTAL, so passing the result to
		/// InstanceToWMIInstance can give the other system name.
		/// </summary>
		public static string WMIInstanceToInstance(string wmiInstance) {
			if (string.Compare(wmiInstance, NO_INSTANCE, false) == 0) {
				return PerformanceItem.NO_INSTANCE;
			} else {
				if ((string.Compare(wmiInstance, TOTAL_INSTANCE, false) == 0) || (string.Compare(wmiInstance, GLOBAL_INSTANCE, false) == 0)) {
					return PerformanceItem.TOTAL;
				} else {
					return wmiInstance;
				}
			}
		}

		/// <summary>
		/// Maps each System.Diagnostics counter type to the library type of the same name.
		/// </summary>
		public static PerformanceItemType WMIItemTypeToPerformanceItemType(PerformanceCounterType type) {
			switch (type) {
				case PerformanceCounterType.AverageBase :
					return(PerformanceItemType.AverageBase);
				case PerformanceCounterType.AverageCount64 :
					return(PerformanceItemType.AverageCount64);
				case PerformanceCounterType.AverageTimer32 :
					return(PerformanceItemType.AverageTimer32);
				case PerformanceCounterType.CounterDelta32 :
					return(PerformanceItemType.CounterDelta32);
				case PerformanceCounterType.CounterDelta64 :
					return(PerformanceItemType.CounterDelta64);
				case PerformanceCounterType.CounterMultiBase :
					return(PerformanceItemType.CounterMultiBase);
				case PerformanceCounterType.CounterMultiTimer :
					return(PerformanceItemType.CounterMultiTimer);
				case PerformanceCounterType.CounterMultiTimer100Ns :
					return(PerformanceItemType.CounterMultiTimer100Ns);
				case PerformanceCounterType.CounterMultiTimer100NsInverse :
					return(PerformanceItemType.CounterMultiTimer100NsInverse);
				case PerformanceCounterType.CounterMultiTimerInverse :
					return(PerformanceItemType.CounterMultiTimerInverse);
				case PerformanceCounterType.CounterTimer :
					return(PerformanceItemType.CounterTimer);
				case PerformanceCounterType.CounterTimerInverse :
					return(PerformanceItemType.CounterTimerInverse);
				case PerformanceCounterType.CountPerTimeInterval32 :
					return(PerformanceItemType.CountPerTimeInterval32);
				case PerformanceCounterType.CountPerTimeInterval64 :
					return(PerformanceItemType.CountPerTimeInterval64);
				case PerformanceCounterType.ElapsedTime :
					return(PerformanceItemType.ElapsedTime);
				case PerformanceCounterType.NumberOfItems32 :
					return(PerformanceItemType.NumberOfItems32);
				case PerformanceCounterType.NumberOfItems64 :
					return(PerformanceItemType.NumberOfItems64);
				case PerformanceCounterType.NumberOfItemsHEX32 :
					return(PerformanceItemType.NumberOfItemsHEX32);
				case PerformanceCounterType.NumberOfItemsHEX64 :
					return(PerformanceItemType.NumberOfItemsHEX64);
				case PerformanceCounterType.RateOfCountsPerSecond32 :
					return(PerformanceItemType.RateOfCountsPerSecond32);
				case PerformanceCounterType.RateOfCountsPerSecond64 :
					return(PerformanceItemType.RateOfCountsPerSecond64);
				case PerformanceCounterType.RawBase :
					return(PerformanceItemType.RawBase);
				case PerformanceCounterType.RawFraction :
					return(PerformanceItemType.RawFraction);
				case PerformanceCounterType.SampleBase :
					return(PerformanceItemType.SampleBase);
				case PerformanceCounterType.SampleCounter :
					return(PerformanceItemType.SampleCounter);
				case PerformanceCounterType.SampleFraction :
					return(PerformanceItemType.SampleFraction);
				case PerformanceCounterType.Timer100Ns :
					return(PerformanceItemType.Timer100Ns);
				case PerformanceCounterType.Timer100NsInverse :
					return(PerformanceItemType.Timer100NsInverse);
				// Counter types not listed here become Unknown instead of throwing.
				default :
					return(PerformanceItemType.Unknown);
			}
		}

		/// <summary>
		/// True for either system name that stands for a total, matched case-sensitively.
		/// </summary>
		public static bool IsTotal(string wmiInstance) {
			if (string.Compare(wmiInstance, TOTAL_INSTANCE, false) == 0 || (string.Compare(wmiInstance, GLOBAL_INSTANCE) == 0)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the category's current instances translated to library names, with nothing
		/// added.
		/// </summary>
		public static string[] GetInstanceNames(string categoryName) {
			PerformanceCounterCategory category = new PerformanceCounterCategory(categoryName);
			string[] wmiInstanceNames = category.GetInstanceNames();
			ArrayList instanceNames = new ArrayList();
			foreach (string instance in wmiInstanceNames) {
				instanceNames.Add(WMIInstanceToInstance(instance));
			}
			return (string[])instanceNames.ToArray(typeof(string));
		}

		/// <summary>
		/// Builds the instance choices for a category. With no instances the list holds only
		/// NO_INSTANCE. Otherwise it holds the translated names, then TOTAL unless one of them
		/// already is TOTAL, then ALL and ANY. Instances 0 and 1 give 0, 1, TOTAL, ALL, ANY.
		/// </summary>
		public static string[] GetAllInstanceNames(string category) {
			PerformanceCounterCategory wmiCat = new PerformanceCounterCategory(category);
			string[] wmiInstances = wmiCat.GetInstanceNames();
			ArrayList instances = new ArrayList();
			if (wmiInstances.Length == 0) {
				instances.Add(PerformanceItem.NO_INSTANCE);
			} else {
				foreach (string wmiInstance in wmiInstances) {
					instances.Add(WMIInstanceToInstance(wmiInstance));
				}
				if (instances.Contains(PerformanceItem.TOTAL) == false && instances.Contains(PerformanceItem.TOTAL) == false) {
					instances.Add(PerformanceItem.TOTAL);
				}
				instances.Add(PerformanceItem.ALL);
				instances.Add(PerformanceItem.ANY);
			}
			return (string[])instances.ToArray(typeof(string));
		}
	}

	/// <summary>
	/// Reads one counter of one instance through a read-only PerformanceCounter. ToTotalOnly marks
	/// a reader whose value only feeds a computed total.
	/// </summary>
	internal class WMIInstanceCollector {

		private PerformanceCounter perfCounter;
		private bool toTotalOnly;

		public WMIInstanceCollector(string category, string counter, string instance) {
			this.perfCounter = new PerformanceCounter(category, counter, instance, true);
			// .NET's constructor refuses a missing counter; Mono's does not, so it is checked here.
			if (!PerformanceCounterCategory.CounterExists(counter, category)) throw new InvalidOperationException("Counter " + counter + " does not exist in category " + category);
		}
		
		public string CategoryName {
			get { return perfCounter.CategoryName; }
		}

		public string CounterName {
			get { return perfCounter.CounterName; }
		}

		public string InstanceName {
			get { return(perfCounter.InstanceName); }
		}

		public double CounterValue {
			get { 
				// Any exception from NextValue yields 0. For counter types computed from two
				// samples, the first NextValue on a fresh counter also returns 0.
				try {
					return perfCounter.NextValue();
				} catch (Exception) {
					return 0;
				}
			}
		}

		public bool ToTotalOnly {
			get {
				return this.toTotalOnly;
			}
			set {
				this.toTotalOnly = value;
			}
		}

		public void Dispose() {
			perfCounter.Dispose();
		}

		public PerformanceValue Collect(DateTime time) {
			// The system instance name is translated back, so a _Total or _Global_ reader is
			// reported as TOTAL.
			return CreatePerformanceValue(perfCounter.CategoryName, perfCounter.CounterName, perfCounter.InstanceName, time, CounterValue, perfCounter);
		}
		
		/// <summary>
		/// The value's type comes from the counter's own type; types without a match become
		/// Unknown.
		/// </summary>
		public static PerformanceValue CreatePerformanceValue(string category, string counter, string wmiInstance, DateTime time, double val, PerformanceCounter pc) {
			PerformanceValue pv = new PerformanceValue(category, counter, WMIInstances.WMIInstanceToInstance(wmiInstance));
			pv.Value = val;
			pv.Time = time;
			pv.Type = WMIInstances.WMIItemTypeToPerformanceItemType(pc.CounterType);
			return pv;
		}
	}

	/// <summary>
	/// Follows one counter of one category across instances, with one WMIInstanceCollector per
	/// instance, keyed by system instance name. When a total is asked for and the category has no
	/// _Total or _Global_ instance, it tracks every instance and reports their mean as a computed
	/// total.
	/// </summary>
	internal class WMICounterCollector {

		private string category;
		private string counter;
		private Hashtable instances;
		/// <summary>
		/// When set, every system instance is read and reported, and the items are listed as ALL.
		/// </summary>
		private bool collectAllInstances;
		/// <summary>
		/// Set when a total is requested that the category cannot supply; read through
		/// TotalInstanceRequired.
		/// </summary>
		private bool addTotalInstance;
		private IWMICategory wmiCategory;


		public WMICounterCollector(string categoryName, string counterName, IWMICategory wmi) {
			this.category = categoryName;
			this.counter = counterName;
			this.instances = new Hashtable();
			this.CollectAllInstances = false;
			this.addTotalInstance = false;
			this.wmiCategory = wmi;
		}

		public string CategoryName {
			get { return category; }
		}

		public string CounterName {
			get { return counter; }
		}

		public bool CollectAllInstances {
			get {
				return this.collectAllInstances;
			}
			set {
				this.collectAllInstances = value;
			}
		}

		public bool TotalInstanceRequired {
			get {
				return this.addTotalInstance;
			}
		}

		/// <summary>
		/// When all instances or a computed total are wanted, adds a reader for each instance the
		/// category now reports. With CollectAllInstances every reader, old or new, reports its own
		/// value; otherwise new readers only feed the total. Readers already present are not
		/// removed. Any exception ends the call quietly, and instances not yet added wait for the
		/// next call.
		/// </summary>
		public void PerformSyncronization() {
			try {
				if (CollectAllInstances || this.TotalInstanceRequired ) {
					if (CollectAllInstances) {
						foreach (WMIInstanceCollector ic in this.instances.Values) {
							ic.ToTotalOnly = false;
						}
					}
					string[] wmiInstanceNames = this.wmiCategory.WMIInstanceNames;
					foreach (string wmiInstanceName in wmiInstanceNames) {
						WMIInstanceCollector wmiInstance = (WMIInstanceCollector)this.instances[wmiInstanceName];
						if (wmiInstance == null) {
							wmiInstance = this.AddInstanceCollector(wmiInstanceName);
							wmiInstance.ToTotalOnly = this.TotalInstanceRequired == true && this.CollectAllInstances == false;
						}
					}
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Asks the category on each call whether either system total instance exists.
		/// </summary>
		private bool HasTotalInstance {
			get {
				return(this.wmiCategory.WMIInstanceExists(WMIInstances.TOTAL_INSTANCE) || this.wmiCategory.WMIInstanceExists(WMIInstances.GLOBAL_INSTANCE));
			}
		}

		/// <summary>
		/// A total request that the category lacks only sets the flag and returns null. Otherwise
		/// an existing reader is reused or a new one is made. Clearing ToTotalOnly turns a reader
		/// kept only for the total into a reported one. A missing counter makes the reader
		/// constructor throw, and that exception propagates.
		/// </summary>
		public WMIInstanceCollector AddInstanceCollector(string wmiInstanceName) {
			WMIInstanceCollector wmiInstance = null;
			if (WMIInstances.IsTotal(wmiInstanceName) && this.HasTotalInstance == false) {
				this.addTotalInstance = true;
				wmiInstance = null;
			} else {
				wmiInstance = (WMIInstanceCollector)this.instances[wmiInstanceName];
				if (wmiInstance == null) {
					wmiInstance = new WMIInstanceCollector(this.CategoryName, this.CounterName, wmiInstanceName);
					instances.Add(wmiInstanceName, wmiInstance);
				}
				wmiInstance.ToTotalOnly = false;
			}
			return wmiInstance;
		}

		/// <summary>
		/// A computed total is dropped by clearing the flag. Otherwise the reader is disposed and
		/// removed, and an unknown name does nothing. A removed instance returns as total-only at
		/// the next synchronisation while a total or all instances are wanted.
		/// </summary>
		public void RemoveInstanceCollector(string wmiInstanceName) {
			if (WMIInstances.IsTotal(wmiInstanceName) && this.HasTotalInstance == false) {
				this.addTotalInstance = false;
			} else {
				WMIInstanceCollector wmiInstance = (WMIInstanceCollector)this.instances[wmiInstanceName];
				if (wmiInstance != null) wmiInstance.Dispose();
				this.instances.Remove(wmiInstanceName);
			}
		}

		/// <summary>
		/// Readers kept only for the total count as contained, because only presence in the table
		/// is checked.
		/// </summary>
		public bool ContainsInstanceCollector(string wmiInstanceName) {
			if (WMIInstances.IsTotal(wmiInstanceName) && this.HasTotalInstance == false) {
				return this.TotalInstanceRequired;
			} else {
				return (this.instances[wmiInstanceName] != null);
			}
		}

		public PerformanceValue[] Collect(DateTime time) {
			if (this.TotalInstanceRequired || this.CollectAllInstances) {
				this.PerformSyncronization();
			}
			ArrayList vals = new ArrayList(this.instances.Count + (TotalInstanceRequired ? 1 : 0));
			double total = 0;
			// Total-only readers add to the sum without producing a value, while the others add
			// both their value and a PerformanceValue. A reader whose Collect throws is skipped.
			foreach (WMIInstanceCollector ic in this.instances.Values) {
				try {
					if (ic.ToTotalOnly) {
						total += ic.CounterValue;
					} else {
						try {
							PerformanceValue pv = ic.Collect(time);
							total += pv.Value;
							vals.Add(pv);
						} catch (Exception) {
						}
					}
				} catch (Exception) {
				}
			}
			if (this.TotalInstanceRequired) {
				PerformanceValue tot = new PerformanceValue(this.CategoryName, this.CounterName, WMIInstances.WMIInstanceToInstance(WMIInstances.TOTAL_INSTANCE));
				tot.Time = time;
				tot.Type = PerformanceItemType.Unknown;
				// The computed total is the mean across all tracked instances, including those
				// kept only for the total, e.g. 10, 20, 30 give 20, and 0 when there are none. Its
				// type is Unknown because the system has no counter for it.
				tot.Value = this.instances.Count > 0 ? total / (this.instances.Count) : 0;
				vals.Add(tot);
			}
			return (PerformanceValue[])vals.ToArray(typeof(PerformanceValue));
		}

		/// <summary>
		/// With CollectAllInstances, a single ALL item stands for every instance and TOTAL is not
		/// listed. Otherwise the list holds each reported instance under its library name, plus
		/// TOTAL when the total is computed, in Hashtable order.
		/// </summary>
		public PerformanceItem[] GetPerformanceItems() {
			ArrayList vals = new ArrayList(this.instances.Count + 1);
			if (this.CollectAllInstances) {
				vals.Add(new PerformanceItem(CategoryName, CounterName, PerformanceItem.ALL));
			} else {
				foreach (WMIInstanceCollector ic in this.instances.Values) {
					if (ic.ToTotalOnly == false) {
						vals.Add(new PerformanceItem(CategoryName, CounterName, WMIInstances.WMIInstanceToInstance(ic.InstanceName)));
					}
				}
			
				if (this.TotalInstanceRequired) {
					vals.Add(new PerformanceItem(CategoryName, CounterName, PerformanceItem.TOTAL));
				}
			}
			return (PerformanceItem[])vals.ToArray(typeof(PerformanceItem));
		}
	}
}
