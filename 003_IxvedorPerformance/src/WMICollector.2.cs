using System;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using Ixvedor.Library;
using Ixvedor.Library.Performance;
namespace Ixvedor.Performance
{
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
		private Hashtable categories;
		private AutoResetEvent wakeUp;
		private int collectionInterval = 60;
		private volatile bool stopNow;
		/// <summary>
		/// The thread is created once and only started by Start; a thread that has finished cannot
		/// be started again.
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
				colThread.Start();
			}
			return Message.OK_MESSAGE;
		}

		/// <summary>
		/// Blocks until the collector loop clears stopNow on its way out. If the thread was never
		/// started, nothing clears the flag and this call does not return.
		/// </summary>
		public Message Stop()
		{
			stopNow = true;
			// Cuts the interval wait short so the loop sees stopNow without waiting out a full
			// interval.
			wakeUp.Set();
			while(stopNow)
			{
				Thread.Sleep(50);
			}
			return Message.OK_MESSAGE;
		}

		public Message Suspend()
		{
			try
			{
				// Thread.Suspend and Resume throw when the thread is in the wrong state; the
				// exception is returned as an error Message.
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
			// GetItems takes the same lock, which is reentrant, so SetItems and AddItem can call
			// it while holding the lock.
			ArrayList v = new ArrayList();
			lock (categories.SyncRoot)
			{
				foreach(WMICategoryCollector c in categories.Values)
				{
					v.AddRange(c.GetPerformanceItems());
				}
			}
			return (PerformanceItem[]) v.ToArray(typeof(PerformanceItem));			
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
				// The old set is cleared before the new items are added, so a failing item leaves
				// only the items added before it.
				categories.Clear();
				foreach(PerformanceItem pi in newItems)
				{
					if (pi != null)
					{
						try
						{
							AddItemInternal(pi);
							// Listeners are told after each added item, while the lock is still
							// held, so a handler that blocks also blocks collection.
							if (CollectorChanged != null)
							{
								CollectorChanged(this, new CollectorChangedEventArgs(CollectorOperation.SetItems, GetItems()));
							}
						}
						catch(Exception e)
						{
							// Only the last failure is kept and reported once, after the lock is
							// released.
							exception = e;
						}
					}
				}
			}
			if (exception != null)
			{
				CollectorError(this, new CollectorErrorArgs(new Message(exception, Message.ERROR)));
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
				// One error is raised per failing item, with the item named in the message.
				Message message = new Message("Counter " + item.ToString() + " used in current skin\ndoes not exist on this system and will not be collected.", 
                      ex, Message.ERROR, Message.NO_CODE);
				CollectorError(this, new CollectorErrorArgs(message));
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
				// The category entry stays in the table even after its last counter is removed.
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
				CollectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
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
				// Counters of a multi-instance category must be read through an instance, so the
				// first instance found is used.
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
				CollectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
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
				CollectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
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
				CollectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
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
			// Loop: sample every category under the lock, publish the values, then wait for the
			// interval or a wake-up.
			ArrayList valueList = new ArrayList();
			do
			{
				valueList.Clear();
				DateTime time = DateTime.Now;
				try
				{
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
					// A failure stops this pass early, but listeners still get the values gathered
					// before it, possibly none.
					CollectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
				}
				if (CollectorEvent != null)
				{
					CollectorEvent(this, new CollectorEventArgs((PerformanceValue[]) valueList.ToArray(typeof(PerformanceValue))));
				}
				// The interval is in seconds; for example 60 gives a wait of 60000 ms.
				wakeUp.WaitOne(CollectionInterval*1000, false);
			}
			while(!stopNow);
			// Clearing the flag lets a waiting Stop return.
			stopNow = false;
		}

    /// <summary>
    /// Implementation of AddItemInternal.
    /// </summary>
    /// <param name="item">The item to be added.</param>
		private void AddItemInternal(PerformanceItem item)
		{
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
