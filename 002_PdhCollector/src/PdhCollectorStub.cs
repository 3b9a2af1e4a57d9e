/*
 * Wraps a natively allocated collector in a managed class. The constructor allocates a block sized
 * to PdhCollectorImplementation, builds it in place through PdhCollectorNative.Construct, and
 * keeps the returned pointer in collector. RemoveAllItems hands that pointer back to native code.
 * GetType translates System.Diagnostics counter types into the library's PerformanceItemType
 * values. Dispose turns off the runtime finalizer and then calls Finalize itself, so cleanup goes
 * through that one path.
 */
using System;
using System.Diagnostics;
using Ixvedor.Library.Performance;


namespace PdhCollector
{
    public partial class PdhCollectorStub
    {
        /// <summary>
        /// Native pointer that every native call on this instance uses; the constructor sets it and
        /// leaves it null when allocation returns null.
        /// </summary>
        private unsafe PdhCollectorImplementation* collector;

        /// <summary>
        /// Maps each listed counter type to the item type of the same name, for example RawFraction
        /// to RawFraction. Because it takes a parameter, it overloads object.GetType and does not
        /// replace it.
        /// </summary>
        private PerformanceItemType GetType(PerformanceCounterType type)
        {
            switch (type)
            {
                case PerformanceCounterType.AverageBase:
                    return PerformanceItemType.AverageBase;
                case PerformanceCounterType.AverageCount64:
                    return PerformanceItemType.AverageCount64;
                case PerformanceCounterType.AverageTimer32:
                    return PerformanceItemType.AverageTimer32;
                case PerformanceCounterType.CounterDelta32:
                    return PerformanceItemType.CounterDelta32;
                case PerformanceCounterType.CounterDelta64:
                    return PerformanceItemType.CounterDelta64;
                case PerformanceCounterType.CounterMultiBase:
                    return PerformanceItemType.CounterMultiBase;
                case PerformanceCounterType.CounterMultiTimer:
                    return PerformanceItemType.CounterMultiTimer;
                case PerformanceCounterType.CounterMultiTimer100Ns:
                    return PerformanceItemType.CounterMultiTimer100Ns;
                case PerformanceCounterType.CounterMultiTimer100NsInverse:
                    return PerformanceItemType.CounterMultiTimer100NsInverse;
                case PerformanceCounterType.CounterMultiTimerInverse:
                    return PerformanceItemType.CounterMultiTimerInverse;
                case PerformanceCounterType.CounterTimer:
                    return PerformanceItemType.CounterTimer;
                case PerformanceCounterType.CounterTimerInverse:
                    return PerformanceItemType.CounterTimerInverse;
                case PerformanceCounterType.CountPerTimeInterval32:
                    return PerformanceItemType.CountPerTimeInterval32;
                case PerformanceCounterType.CountPerTimeInterval64:
                    return PerformanceItemType.CountPerTimeInterval64;
                case PerformanceCounterType.ElapsedTime:
                    return PerformanceItemType.ElapsedTime;
                case PerformanceCounterType.NumberOfItems32:
                    return PerformanceItemType.NumberOfItems32;
                case PerformanceCounterType.NumberOfItems64:
                    return PerformanceItemType.NumberOfItems64;
                // Zero is a listed code, so a zero type yields NumberOfItemsHEX32 rather than
                // Unknown.
                case PerformanceCounterType.NumberOfItemsHEX32:
                    return PerformanceItemType.NumberOfItemsHEX32;
                case PerformanceCounterType.NumberOfItemsHEX64:
                    return PerformanceItemType.NumberOfItemsHEX64;
                case PerformanceCounterType.RateOfCountsPerSecond32:
                    return PerformanceItemType.RateOfCountsPerSecond32;
                case PerformanceCounterType.RateOfCountsPerSecond64:
                    return PerformanceItemType.RateOfCountsPerSecond64;
                case PerformanceCounterType.RawBase:
                    return PerformanceItemType.RawBase;
                case PerformanceCounterType.RawFraction:
                    return PerformanceItemType.RawFraction;
                case PerformanceCounterType.SampleBase:
                    return PerformanceItemType.SampleBase;
                case PerformanceCounterType.SampleCounter:
                    return PerformanceItemType.SampleCounter;
                case PerformanceCounterType.SampleFraction:
                    return PerformanceItemType.SampleFraction;
                case PerformanceCounterType.Timer100Ns:
                    return PerformanceItemType.Timer100Ns;
                case PerformanceCounterType.Timer100NsInverse:
                    return PerformanceItemType.Timer100NsInverse;
                // Unlisted codes map to Unknown instead of throwing, so callers must check for it.
                default:
                    return PerformanceItemType.Unknown;
            }
        }
        public unsafe PdhCollectorStub()
        {
            // Raw memory is sized with sizeof of the struct itself, so the block matches the
            // layout that Construct fills in.
            PdhCollectorImplementation* block = (PdhCollectorImplementation*)PdhCollectorNative.Allocate((uint)sizeof(PdhCollectorImplementation));
            PdhCollectorImplementation* implementation;
            try
            {
                // A null allocation leaves collector null instead of passing a null pointer to Construct.
                if (block == null)
                {
                    implementation = null;
                }
                else
                {
                    // The field later stores the pointer that Construct returns, not the raw
                    // block.
                    implementation = PdhCollectorNative.Construct(block, 1u);
                }
            }
            catch
            {
                    // When Construct throws, the block is released here because no field holds it
                    // yet, and nothing else would free it.
                    PdhCollectorNative.Free(block);
                
                // A bare throw rethrows the native call's exception with its stack trace intact.
                throw;
            }
            // The field is assigned only after construction succeeds, so a failed Construct leaves
            // no half-built pointer on the instance.
            this.collector = implementation;
        }
        public unsafe void RemoveAllItems()
        {
            // Works directly on the native collector created in the constructor, using whatever
            // pointer that constructor stored.
            PdhCollectorNative.RemoveAllItems(this.collector);
        }
        public void Dispose()
        {
            // Suppressing first stops the runtime from running the finalizer again after Finalize
            // has already run here explicitly.
            System.GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
