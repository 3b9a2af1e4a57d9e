/*
 * Collects values for the counters of one performance counter category. Each counter name maps to
 * a WMICounterCollector created on first use, which receives this object as its IWMICategory for
 * instance-name lookups. Items naming ALL or ANY switch a counter to all instances. Other
 * instances are added one at a time after being mapped to their WMI names. Collect and
 * GetPerformanceItems concatenate the results of every counter collector.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Ixvedor.Library.Performance;
namespace Ixvedor.Performance
{
	internal class WMICategoryCollector : IWMICategory
	{
		/// <summary>
		/// Maps each counter name to its WMICounterCollector. The Hashtable indexer yields null for
		/// an absent counter, and the lookups below rely on that.
		/// </summary>
		private Hashtable counters;
		private PerformanceCounterCategory pcc;
		//
		// C-tor
		//
		public WMICategoryCollector(string name)
		{
			counters = new Hashtable();
			pcc = new PerformanceCounterCategory(name);
		}
		//
		// Adds new item (value) to collection.
		//
		public void AddPerformanceItem(PerformanceItem pi)
		{
			WMICounterCollector counterCollector = (WMICounterCollector) counters[pi.Counter];
			if (counterCollector == null)
			{
				counterCollector = new WMICounterCollector(pcc.CategoryName, pi.Counter, this);
				counters.Add(pi.Counter, counterCollector);
			}
			// ALL and ANY are treated alike and set the counter to gather every instance instead
			// of one named instance.
			if (String.Compare(pi.Instance, PerformanceItem.ALL) == 0 || String.Compare(pi.Instance, PerformanceItem.ANY) == 0)
			{
				counterCollector.CollectAllInstances = true;
			}
			else
			{
				counterCollector.AddInstanceCollector(WMIInstances.InstanceToWMIInstance(pcc, pi.Instance));
			}
		}
		//
		// Removes item from collection.
		//
		public void RemovePerformanceItem(PerformanceItem pi)
		{
			// Drops the whole counter, including every instance added for it, not only the
			// instance the item names.
			counters.Remove(pi.Counter);
		}
		//
		// Returns true if this collector contains instance refered by the PerformanceItem.
		//
		public bool Contains(PerformanceItem pi)
		{
			WMICounterCollector counterCollector = (WMICounterCollector) counters[pi.Counter];
			if (counterCollector == null)
			{
				return false;
			}
			// A counter gathering all instances contains any instance asked for.
			if (counterCollector.CollectAllInstances)
			{
				return true;
			}
			// At this point CollectAllInstances is false, so asking for ALL or ANY answers false.
			if (String.Compare(pi.Instance, PerformanceItem.ALL) == 0 || String.Compare(pi.Instance, PerformanceItem.ANY) == 0)
			{
				return counterCollector.CollectAllInstances;
			}
			else
			{
				return counterCollector.ContainsInstanceCollector(WMIInstances.InstanceToWMIInstance(pcc, pi.Instance));
			}
		}
		//
		// Clear (empty) all existing items.
		//
		public void Clear()
		{
			counters.Clear();
		}
		//
		// Collect values from WMI at Time.
		//
		public PerformanceValue[] Collect(DateTime time)
		{
			ArrayList valueList = new ArrayList();
			foreach (WMICounterCollector counterCollector in counters.Values)
			{
				valueList.AddRange(counterCollector.Collect(time));
			}
			return (PerformanceValue[]) valueList.ToArray(typeof(PerformanceValue));
		}
		//
		// Get all collected item (as PerformanceItems);
		//
		public PerformanceItem[] GetPerformanceItems()
		{
			ArrayList itemList = new ArrayList();
			foreach (WMICounterCollector counterCollector in counters.Values)
			{
				itemList.AddRange(counterCollector.GetPerformanceItems());
			}
			return (PerformanceItem[]) itemList.ToArray(typeof(PerformanceItem));
		}
		//
		// Implementation of IWMICategory
		//
		public string[] WMIInstanceNames
		{
			get
			{
				return pcc.GetInstanceNames();
			}
		}
		public bool WMIInstanceExists(string instanceName)
		{
			// Mono's InstanceExists answers false for every instance, so the list is searched.
			return Array.IndexOf(pcc.GetInstanceNames(), instanceName) >= 0;
		}
	}
}
