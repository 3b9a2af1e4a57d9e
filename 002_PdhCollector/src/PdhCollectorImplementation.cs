using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Ixvedor.Library.Performance;


namespace PdhCollector
{
    /// <summary>
    /// The collector's native block (44 bytes): handles of its managed tables, the items added
    /// (by InstanceID) and, per item, the counters opened for its instances.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 44)]
    public struct PdhCollectorImplementation
    {
        public IntPtr items;
        public IntPtr counters;
    }

    /// <summary>
    /// The native functions the stub calls: allocation, the block's constructor and its
    /// RemoveAllItems.
    /// </summary>
    internal static unsafe class PdhCollectorNative
    {
        public static void* Allocate(uint size)
        {
            return (void*)Marshal.AllocHGlobal((int)size);
        }

        public static void Free(void* block)
        {
            Marshal.FreeHGlobal((IntPtr)block);
        }

        // The stub passes 1; the tables need no setting from it.
        public static PdhCollectorImplementation* Construct(PdhCollectorImplementation* block, uint flags)
        {
            block->items = GCHandle.ToIntPtr(GCHandle.Alloc(new Hashtable()));
            block->counters = GCHandle.ToIntPtr(GCHandle.Alloc(new Hashtable()));
            return block;
        }

        public static void RemoveAllItems(PdhCollectorImplementation* block)
        {
            Table(block->items).Clear();
            Table(block->counters).Clear();
        }

        public static Hashtable Table(IntPtr handle)
        {
            return (Hashtable)GCHandle.FromIntPtr(handle).Target;
        }
    }

    /// <summary>
    /// Reads the items' counters through System.Diagnostics.PerformanceCounter. ALL and ANY
    /// expand to the category's instances at each pass, TOTAL reads _Total or _Global_, and a
    /// value of either is named TOTAL.
    /// </summary>
    public partial class PdhCollectorStub
    {
        public unsafe PerformanceValue[] Collect(DateTime time)
        {
            Hashtable counters = PdhCollectorNative.Table(collector->counters);
            ArrayList vals = new ArrayList();
            foreach (PerformanceItem item in PdhCollectorNative.Table(collector->items).Values)
            {
                string[] instances = item.Instance == PerformanceItem.ALL || item.Instance == PerformanceItem.ANY
                    ? GetInstanceNames(item.Category)
                    : new string[] { item.Instance };
                Hashtable opened = (Hashtable)counters[item.InstanceID];
                if (opened == null) counters[item.InstanceID] = opened = new Hashtable();
                foreach (string instance in instances)
                {
                    // A counter stays open between passes, so rates are taken over the interval.
                    PerformanceCounter pc = (PerformanceCounter)opened[instance];
                    if (pc == null) opened[instance] = pc = new PerformanceCounter(item.Category, item.Counter, SystemInstance(item.Category, instance), true);
                    PerformanceValue pv = new PerformanceValue(item.Category, item.Counter, instance);
                    pv.Time = time;
                    pv.Value = pc.NextValue();
                    pv.Type = GetType(pc.CounterType);
                    vals.Add(pv);
                }
            }
            return (PerformanceValue[])vals.ToArray(typeof(PerformanceValue));
        }

        /// <summary>
        /// The system's name of an instance: TOTAL is _Global_ where the category has it, else _Total.
        /// </summary>
        private static string SystemInstance(string category, string instance)
        {
            if (instance != PerformanceItem.TOTAL) return instance;
            return Array.IndexOf(new PerformanceCounterCategory(category).GetInstanceNames(), "_Global_") >= 0 ? "_Global_" : "_Total";
        }

        public unsafe PerformanceItem[] GetItems()
        {
            Hashtable items = PdhCollectorNative.Table(collector->items);
            PerformanceItem[] result = new PerformanceItem[items.Count];
            items.Values.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Adds every item that exists, then refuses the missing ones.
        /// </summary>
        public void SetItems(PerformanceItem[] items)
        {
            RemoveAllItems();
            Exception refused = null;
            foreach (PerformanceItem item in items)
            {
                try { AddItem(item); }
                catch (Exception e) { refused = e; }
            }
            if (refused != null) throw refused;
        }

        /// <summary>
        /// Like PdhAddCounter, refuses a counter or an instance that the system lacks.
        /// </summary>
        public unsafe void AddItem(PerformanceItem item)
        {
            if (!PerformanceCounterCategory.CounterExists(item.Counter, item.Category)
                || (item.Instance != PerformanceItem.NO_INSTANCE && item.Instance != PerformanceItem.ALL && item.Instance != PerformanceItem.ANY
                    && Array.IndexOf(GetInstanceNames(item.Category), item.Instance) < 0))
                throw new InvalidOperationException("Counter " + item + " does not exist.");
            PdhCollectorNative.Table(collector->items)[item.InstanceID] = item;
        }

        public unsafe void RemoveItem(PerformanceItem item)
        {
            PdhCollectorNative.Table(collector->items).Remove(item.InstanceID);
            PdhCollectorNative.Table(collector->counters).Remove(item.InstanceID);
        }

        /// <summary>
        /// Whether the item is collected: added itself, or through ALL or ANY of its counter.
        /// </summary>
        public unsafe bool Contains(PerformanceItem item)
        {
            Hashtable items = PdhCollectorNative.Table(collector->items);
            return items.ContainsKey(item.InstanceID)
                || items.ContainsKey(new PerformanceItem(item.Category, item.Counter, PerformanceItem.ALL).InstanceID)
                || items.ContainsKey(new PerformanceItem(item.Category, item.Counter, PerformanceItem.ANY).InstanceID);
        }

        public string[] GetCategories()
        {
            PerformanceCounterCategory[] categories = PerformanceCounterCategory.GetCategories();
            string[] names = new string[categories.Length];
            for (int i = 0; i < names.Length; i++) names[i] = categories[i].CategoryName;
            return names;
        }

        /// <summary>
        /// A category with instances lists the counters of its first instance.
        /// </summary>
        public string[] GetCounters(string category)
        {
            PerformanceCounterCategory pcc = new PerformanceCounterCategory(category);
            string[] instances = pcc.GetInstanceNames();
            PerformanceCounter[] counters = instances.Length > 0 ? pcc.GetCounters(instances[0]) : pcc.GetCounters();
            string[] names = new string[counters.Length];
            for (int i = 0; i < names.Length; i++) names[i] = counters[i].CounterName;
            return names;
        }

        public string[] GetInstanceNames(string category)
        {
            string[] names = new PerformanceCounterCategory(category).GetInstanceNames();
            for (int i = 0; i < names.Length; i++) if (names[i] == "_Total" || names[i] == "_Global_") names[i] = PerformanceItem.TOTAL;
            return names;
        }

        /// <summary>
        /// The instances (TOTAL where the system has one) with ALL and ANY; NO_INSTANCE alone for
        /// a category without instances.
        /// </summary>
        public string[] GetAllInstanceNames(string category)
        {
            ArrayList names = new ArrayList(GetInstanceNames(category));
            if (names.Count == 0) return new string[] { PerformanceItem.NO_INSTANCE };
            names.Add(PerformanceItem.ALL);
            names.Add(PerformanceItem.ANY);
            return (string[])names.ToArray(typeof(string));
        }

        public string GetDescription(PerformanceItem item)
        {
            return new PerformanceCounter(item.Category, item.Counter, true).CounterHelp;
        }

        private unsafe void Finalize()
        {
            GCHandle.FromIntPtr(collector->items).Free();
            GCHandle.FromIntPtr(collector->counters).Free();
            PdhCollectorNative.Free(collector);
            collector = null;
        }
    }
}
