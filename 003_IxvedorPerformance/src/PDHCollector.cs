/*
 * Runs performance collection through a PdhCollectorStub on a low-priority background thread and
 * raises events with the results. Start launches the thread. Each pass collects, raises
 * CollectorEvent and then waits CollectionInterval seconds on an AutoResetEvent, which WakeUp,
 * ForceCollect and the interval setter can signal early. Stop sets stopNow and signals the event
 * so the loop ends. Item queries and changes reach the stub under lock(collector), the same lock a
 * pass holds while collecting, so they never interleave with a pass. Item changes then raise
 * CollectorChanged with a fresh item list.
 */
namespace Ixvedor.Performance {


	using System;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using Ixvedor.Library;
	using Ixvedor.Library.Performance;
	using PdhCollector;

	public class PDHCollector: ICollector {

		private Thread colThread;
		private AutoResetEvent wakeUp;
		/// <summary>
		/// Written by Stop and read by the collection thread after each wait; being volatile, the
		/// change is seen without a lock. The thread resets it to false on exit, and Stop waits for
		/// that.
		/// </summary>
		private volatile bool stopNow;
		/// <summary>
		/// Seconds between passes. The loop multiplies it by 1000 for WaitOne, so the default 60
		/// waits 60000 ms.
		/// </summary>
		private int collectionInterval = 60;

		private PdhCollectorStub collector;

		public int CollectionInterval {
			get {
				lock (colThread) {
					return collectionInterval;
				}
			}
			set {
				lock (colThread) {
					collectionInterval = value;
				}
				// Signalling a started thread ends its current wait early, so the new interval
				// applies from the next wait instead of after the old one runs out.
				if (colThread.ThreadState != ThreadState.Unstarted) {
					WakeUp();
				}
			}
		}

		/// <summary>
		/// The thread is only created here and does not run until Start.
		/// </summary>
		public PDHCollector() {
			collector = new PdhCollectorStub();
			wakeUp = new AutoResetEvent(false);
			colThread = new Thread(new ThreadStart(Collect));
			colThread.Priority = ThreadPriority.Lowest;
			colThread.Name = "PDH Collector";
		}

		private void Collect() {
			PerformanceValue[] vals = null;
			do {
				DateTime collectTime = DateTime.Now;
				try {
					lock (collector) {
						vals = collector.Collect(collectTime);
					}
				}
				catch(Exception e) {
					if (collectorError != null) collectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
				}
				// If the stub throws, vals keeps the previous pass's array, or null on the first
				// pass, and CollectorEvent is still raised with it.
				if (collectorEvent != null) collectorEvent(this, new CollectorEventArgs(vals));

				int ci;
				lock (colThread) {
					ci = CollectionInterval;
				}
				// Returns when the interval elapses or when the event is set. The AutoResetEvent
				// resets itself on release, and a Set made while no pass is waiting makes the next
				// WaitOne return at once.
				wakeUp.WaitOne(ci * 1000, false);
			} while (stopNow == false);
			stopNow = false;
		}

		#region Events
		private CollectorEventHandler collectorEvent;
		public event CollectorEventHandler CollectorEvent	{
			// Synchronized locks on the instance while a handler is added or removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.collectorEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.collectorEvent -= value;
			}
		}

		private CollectorErrorHandler collectorError;
		public event CollectorErrorHandler CollectorError {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.collectorError += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.collectorError -= value;
			}
		}

		private CollectorChangedEventHandler collectorChanged;
		public event CollectorChangedEventHandler CollectorChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.collectorChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.collectorChanged -= value;
			}
		}
		#endregion

		#region ICollector Members
		public Message Start() {
			if (colThread.IsAlive == false) {
				// A thread that has finished cannot be started again, so a new one takes its place.
				if (colThread.ThreadState != ThreadState.Unstarted) {
					colThread = new Thread(new ThreadStart(Collect));
					colThread.Priority = ThreadPriority.Lowest;
					colThread.Name = "PDH Collector";
				}
				colThread.Start();
			}
			return Message.OK_MESSAGE;
		}

		/// <summary>
		/// Blocks until the collection thread finishes its current pass and clears stopNow, polling
		/// every 50 ms; returns at once when the thread does not run.
		/// </summary>
		public Message Stop() {
			// Set before the signal, so the woken loop sees it at its while test and exits instead
			// of collecting again.
			stopNow = true;
			wakeUp.Set();
			while (stopNow && colThread.IsAlive) Thread.Sleep(50);
			// Cleared again so that a stop which found no running thread does not end the next
			// Start's loop after one pass.
			stopNow = false;
			return Message.OK_MESSAGE;
		}

		public Message Suspend() {
			try {
				// Thread.Suspend throws when the thread is not running, for example before Start;
				// the exception is returned as an error Message.
				colThread.Suspend();
			} catch (Exception e) {
				return new Message(e, Message.ERROR);
			}
			return Message.OK_MESSAGE;
		}

		public Message Resume() {
			try {
				colThread.Resume();
			} catch (Exception e) {
				return new Message(e, Message.ERROR);
			}
			return Message.OK_MESSAGE;
		}

		public bool WakeUp() {
			wakeUp.Set();
			return true;
		}

		public PerformanceItem[] GetItems() {
			lock (collector) {
				return collector.GetItems();
			}
		}

		public void SetItems(PerformanceItem[] newItems) {
			try {
				lock (collector) {
					collector.SetItems(newItems);
				}
				if (collectorChanged != null) {
					// The new item list is read after the stub lock is released; GetItems takes
					// the lock again itself.
					collectorChanged(this, new CollectorChangedEventArgs(CollectorOperation.SetItems, GetItems()));
				}
			} catch (Exception e) {
				Message errorMessage = new Message("Adding items", e, Message.ERROR, Message.NO_CODE);
				if (collectorError != null) collectorError(this, new CollectorErrorArgs(errorMessage));
			}
		}

		public void AddItem(PerformanceItem item) {
			if (item == null) return;
			try {
				lock (collector) {
					collector.AddItem(item);
				}
				if (collectorChanged != null) {
					collectorChanged(this, new CollectorChangedEventArgs(CollectorOperation.SetItems, GetItems()));
				}
			} catch (Exception e) {
				// Any failure from the stub is reported as a counter missing from this system, and
				// the item is not collected.
				Message errorMessage = new Message("Counter " + item.ToString() + " used in current skin\ndoes not exist on this system and will not be collected.", e, Message.ERROR, Message.NO_CODE);
				if (collectorError != null) collectorError(this, new CollectorErrorArgs(errorMessage));
			}
		}

		public void RemoveItem(PerformanceItem item) {
			if (item == null) return;
			lock (collector) {
				collector.RemoveItem(item);
			}
			if (collectorChanged != null) {
				collectorChanged(this, new CollectorChangedEventArgs(CollectorOperation.RemoveItem, GetItems()));
			}
		}

		public void RemoveAllItems() {
			lock (collector) {
				collector.RemoveAllItems();
			}
			if (collectorChanged != null) {
				collectorChanged(this, new CollectorChangedEventArgs(CollectorOperation.RemoveAllItems, GetItems()));
			}
		}

		public bool Contains(PerformanceItem item) {
			if (item == null) return false;
			bool contains;
			lock (collector) {
				contains = collector.Contains(item);
			}
			return contains;
		}

		public string[] GetCategories() {
			try {
				return collector.GetCategories();
			} catch (Exception e) {
				if (collectorError != null) collectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
			}
			// After CollectorError is raised, a failure yields an empty array.
			return new string[0];
		}

		public string[] GetCounters(string category) {
			try {
				return collector.GetCounters(category);
			} catch (Exception e) {
				if (collectorError != null) collectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
			}
			return new string[0];
		}


		public string[] GetInstanceNames(string categoryName) {
			try {
				lock (collector) {
					return collector.GetInstanceNames(categoryName);
				}
			} catch (Exception e) {
				if (collectorError != null) collectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
			}
			return new string[0];
		}

		public string[] GetAllInstanceNames(string category) {
			try {
				lock (collector) {
					return collector.GetAllInstanceNames(category);
				}
			} catch (Exception e) {
				if (collectorError != null) collectorError(this, new CollectorErrorArgs(new Message(e, Message.ERROR)));
			}
			return new string[0];
		}

		public string GetDescription(PerformanceItem item) {
			string description;
			lock (collector) {
				description = collector.GetDescription(item);
			}
			return description;
		}

		public void ForceCollect() {
			lock (collector) {
				// WakeUp runs under the stub lock, so a call made while a pass is inside the stub
				// blocks until that call returns.
				WakeUp();
			}
		}
		#endregion
	}


}
