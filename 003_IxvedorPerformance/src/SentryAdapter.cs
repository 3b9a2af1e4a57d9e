/*
 * Reads stored performance data through an SMF instance, which it creates for a directory, exposes
 * the directory of and disposes along with itself. The array overload of GetData groups the
 * requested items by category into PerfClass entries before passing them to SMF.
 */
namespace Ixvedor.Performance {


	using System;
	using System.Collections;
	using System.Data;
	using System.IO;
	using Ixvedor.Library.Performance;
	using Ixvedor.Sentry;

	public class SentryAdapter: IDisposable {


		private SMF smf;

		public SentryAdapter(DirectoryInfo dir) {
			smf = new SMF(dir, Data.TIME, Data.INSTANCE, Data.COUNTER, Data.VALUE, Data.NO_INSTANCE);
		}

		#region IDisposable Members
		public void Dispose() {
			smf.Dispose();
		}
		#endregion

		public DirectoryInfo Directory {
			get {
				return smf.Directory;
			}
			set {
				smf.Directory = value;
			}
		}

		public DataTable[] GetData(PerformanceItem[] items, DateTime start, DateTime end) {
			// Maps each category to its distinct counter names and drops instance names, so (A,x),
			// (A,y), (A,x), (B,z) become A: x, y and B: z. PerfClass order follows Hashtable
			// enumeration, not the order of the items.
			Hashtable categories = new Hashtable();
			foreach (PerformanceItem item in items) {
				if (categories.ContainsKey(item.Category) == false) {
					categories.Add(item.Category, new ArrayList());
				}
				ArrayList counters = (ArrayList)categories[item.Category];
				if (counters.Contains(item.Counter) == false) {
					counters.Add(item.Counter);
				}
			}
			ArrayList perfClasses = new ArrayList();
			foreach (string cat in categories.Keys) {
				perfClasses.Add(new PerfClass(cat, (ArrayList)categories[cat]));
			}
			return this.smf.GetData((PerfClass[])perfClasses.ToArray(typeof(PerfClass)), start, end);
		}

		public DataTable GetData(string category, string counter, DateTime start, DateTime end) {
			return this.smf.GetData(category, counter, start, end);
		}
	}
}
