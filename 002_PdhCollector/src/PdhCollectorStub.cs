using System;
using Ixvedor.Library.Performance;


namespace PdhCollector
{
    public partial class PdhCollectorStub
    {
        /// <summary>
        /// Native object owned by this instance; set once by the constructor and handed to Finalize
        /// through Dispose.
        /// </summary>
        private unsafe PdhCollectorImplementation* collector;

        private Ixvedor.Library.Performance.PerformanceItemType GetType(UInt32 type)
        {
            switch (type)
            {
                case 1073939458:
                    return PerformanceItemType.AverageBase;
                case 1073874176:
                    return PerformanceItemType.AverageCount64;
                case 805438464:
                    return PerformanceItemType.AverageTimer32;
                case 4195328:
                    return PerformanceItemType.CounterDelta32;
                case 4195584:
                    return PerformanceItemType.CounterDelta64;
                case 1107494144:
                    return PerformanceItemType.CounterMultiBase;
                case 574686464:
                    return PerformanceItemType.CounterMultiTimer;
                case 575735040:
                    return PerformanceItemType.CounterMultiTimer100Ns;
                case 592512256:
                    return PerformanceItemType.CounterMultiTimer100NsInverse;
                case 591463680:
                    return PerformanceItemType.CounterMultiTimerInverse;
                case 541132032:
                    return PerformanceItemType.CounterTimer;
                case 557909248:
                    return PerformanceItemType.CounterTimerInverse;
                case 4523008:
                    return PerformanceItemType.CountPerTimeInterval32;
                case 4523264:
                    return PerformanceItemType.CountPerTimeInterval64;
                case 807666944:
                    return PerformanceItemType.ElapsedTime;
                case 65536:
                    return PerformanceItemType.NumberOfItems32;
                case 65792:
                    return PerformanceItemType.NumberOfItems64;
                // Zero is a listed code, so a zero type yields NumberOfItemsHEX32 rather than
                // Unknown.
                case 0:
                    return PerformanceItemType.NumberOfItemsHEX32;
                case 256:
                    return PerformanceItemType.NumberOfItemsHEX64;
                case 272696320:
                    return PerformanceItemType.RateOfCountsPerSecond32;
                case 272696576:
                    return PerformanceItemType.RateOfCountsPerSecond64;
                case 1073939459:
                    return PerformanceItemType.RawBase;
                case 537003008:
                    return PerformanceItemType.RawFraction;
                case 1073939457:
                    return PerformanceItemType.SampleBase;
                case 4260864:
                    return PerformanceItemType.SampleCounter;
                case 549585920:
                    return PerformanceItemType.SampleFraction;
                case 542180608:
                    return PerformanceItemType.Timer100Ns;
                case 558957824:
                    return PerformanceItemType.Timer100NsInverse;
                // Unlisted codes map to Unknown instead of throwing, so callers must check for it.
                default:
                    return PerformanceItemType.Unknown;
            }
        }
        public unsafe PdhCollectorStub()
        {

// The block is cast to PdhCollectorImplementation*, so this byte count must cover that type's
// native size.
uint implementationSize  =    44 ;
            PdhCollectorImplementation* @new = (PdhCollectorImplementation*)Module1.@new((uint)implementationSize);
            PdhCollectorImplementation* arg_61_0;
            try
            {
                // A null allocation leaves collector null instead of passing a null pointer to lr.
                if (@new == null)
                {
                    arg_61_0 = null;
                }
                else
                {
                    arg_61_0 = Module1.lr(@new, 1u);
                }
            }
            catch
            {
                    // Only the initializing call is inside the try, so if it throws, the raw block
                    // is freed here before rethrowing and is not leaked.
                    Module1.delete((void*)@new);
                
                throw;
            }
            this.collector = arg_61_0;
        }
        public unsafe void RemoveAllItems()
        {
            Module1.lz(this.collector);
        }
        public void Dispose()
        {
            // Finalization is suppressed before cleanup runs, so the finalizer thread does not run
            // it a second time.
            System.GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
