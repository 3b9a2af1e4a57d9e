namespace Ixvedor.Performance {

	using System;
	using System.Collections;
	using System.Diagnostics;
	using Ixvedor.Library.Performance;
	using Ixvedor.Library;

	/// <summary>
	/// Translates between the system's instance names and the program's own names for no instance
	/// and total.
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
			if (string.Compare(instance, PerformanceItem.NO_INSTANCE, false) == 0) {
				return (NO_INSTANCE);
			} else if (string.Compare(instance, PerformanceItem.TOTAL, false) == 0) {
				// Some categories name their total instance "_Global_" instead of "_Total", so the
				// existing one is used.
				if (category.InstanceExists(GLOBAL_INSTANCE)) {
					return (GLOBAL_INSTANCE);
				} else {
					return (TOTAL_INSTANCE);
				}
			} else {
				return instance;
			}
		}

		public static string WMIInstanceToInstance(string wmiInstance) {
			if (string.Compare(wmiInstance, NO_INSTANCE, false) == 0) {
				return PerformanceItem.NO_INSTANCE;
			} else {
				// Both system total names map to the single TOTAL name, so the reverse mapping
				// cannot tell them apart.
				if ((string.Compare(wmiInstance, TOTAL_INSTANCE, false) == 0) || (string.Compare(wmiInstance, GLOBAL_INSTANCE, false) == 0)) {
					return PerformanceItem.TOTAL;
				} else {
					return wmiInstance;
				}
			}
		}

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
				// Counter types not listed here become Invalid instead of throwing.
				default :
					return(PerformanceItemType.Invalid);
			}
		}

		public static bool IsTotal(string wmiInstance) {
			if (string.Compare(wmiInstance, TOTAL_INSTANCE, false) == 0 || (string.Compare(wmiInstance, GLOBAL_INSTANCE) == 0)) {
				return true;
			}
			return false;
		}

		public static string[] GetInstanceNames(string categoryName) {
			PerformanceCounterCategory category = new PerformanceCounterCategory(categoryName);
			string[] wmiInstanceNames = category.GetInstanceNames();
			ArrayList instanceNames = new ArrayList();
			foreach (string instance in wmiInstanceNames) {
				instanceNames.Add(WMIInstanceToInstance(instance));
			}
			return (string[])instanceNames.ToArray(typeof(string));
		}

		public static string[] GetAllInstanceNames(string category) {
			PerformanceCounterCategory wmiCat = new PerformanceCounterCategory(category);
			string[] wmiInstances = wmiCat.GetInstanceNames();
			ArrayList instances = new ArrayList();
			// A category with no instances offers only NO_INSTANCE; otherwise TOTAL is added when
			// the system lacks one, followed by ALL and ANY.
			if (wmiInstances.Length == 0) {
				instances.Add(PerformanceItem.NO_INSTANCE);
			} else {
				foreach (string i in wmiInstances) {
					instances.Add(WMIInstanceToInstance(i));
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

	internal class WMIInstanceCollector {

		private PerformanceCounter perfCounter;
		private bool toTotalOnly;

		public WMIInstanceCollector(string category, string counter, string instance) {
			// Opened read-only, so the counter is only sampled, never written.
			this.perfCounter = new PerformanceCounter(category, counter, instance, true);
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

		/// <summary>
		/// NextValue failures read as 0, which also feeds into any computed total.
		/// </summary>
		public double CounterValue {
			get { 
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

		public PerformanceValue Collect(DateTime time) {
			return CreatePerformanceValue(perfCounter.CategoryName, perfCounter.CounterName, perfCounter.InstanceName, time, CounterValue, perfCounter);
		}
		
		public static PerformanceValue CreatePerformanceValue(string category, string counter, string wmiInstance, DateTime time, double val, PerformanceCounter pc) {
			PerformanceValue pv = new PerformanceValue(category, counter, WMIInstances.WMIInstanceToInstance(wmiInstance));
			pv.Value = val;
			pv.Time = time;
			pv.Type = WMIInstances.WMIItemTypeToPerformanceItemType(pc.CounterType);
			return pv;
		}
	}

	/// <summary>
	/// Collects one counter over a set of instances, keyed by system instance name, and builds a
	/// total when the category has none.
	/// </summary>
	internal class WMICounterCollector {

		private string category;
		private string counter;
		private Hashtable instances;
		private bool collectAllInstances;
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
		/// In all-instances mode every collector is reported; otherwise instances added only to
		/// feed the total are marked ToTotalOnly. Errors leave the current set unchanged.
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

		private bool HasTotalInstance {
			get {
				return(this.wmiCategory.WMIInstanceExists(WMIInstances.TOTAL_INSTANCE) || this.wmiCategory.WMIInstanceExists(WMIInstances.GLOBAL_INSTANCE));
			}
		}

		public WMIInstanceCollector AddInstanceCollector(string wmiInstanceName) {
			WMIInstanceCollector wmiInstance = null;
			// A total request on a category without a system total does not create a collector; it
			// sets the flag that makes Collect compute one. A null return marks this case.
			if (WMIInstances.IsTotal(wmiInstanceName) && this.HasTotalInstance == false) {
				this.addTotalInstance = true;
				wmiInstance = null;
			} else {
				wmiInstance = (WMIInstanceCollector)this.instances[wmiInstanceName];
				if (wmiInstance == null) {
					wmiInstance = new WMIInstanceCollector(this.CategoryName, this.CounterName, wmiInstanceName);
					instances.Add(wmiInstanceName, wmiInstance);
				}
				// An explicit request promotes an instance that was collected only for the total.
				wmiInstance.ToTotalOnly = false;
			}
			return wmiInstance;
		}

		public void RemoveInstanceCollector(string wmiInstanceName) {
			if (WMIInstances.IsTotal(wmiInstanceName) && this.HasTotalInstance == false) {
				this.addTotalInstance = false;
			} else {
				this.instances.Remove(wmiInstanceName);
			}
		}

		public bool ContainsInstanceCollector(string wmiInstanceName) {
			// For a computed total, membership means the flag is set, not that a collector exists.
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
			// Synchronizing first brings newly appeared instances into the set before sampling.
			ArrayList vals = new ArrayList(this.instances.Count + (TotalInstanceRequired ? 1 : 0));
			double total = 0;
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
				tot.Type = PerformanceItemType.Invalid;
				// The computed total is the mean across all tracked instances, including those
				// kept only for the total, e.g. 10, 20, 30 give 20. Its type is Invalid because
				// the system has no counter for it.
				tot.Value = total / (this.instances.Count);
				vals.Add(tot);
			}
			return (PerformanceValue[])vals.ToArray(typeof(PerformanceValue));
		}

		public PerformanceItem[] GetPerformanceItems() {
			ArrayList vals = new ArrayList(this.instances.Count + 1);
			// All-instances mode reports the single ALL item instead of each instance.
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
