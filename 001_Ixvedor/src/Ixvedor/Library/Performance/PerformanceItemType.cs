/*
 * Lists named performance counter kinds, with Unknown as the last member.
 */
namespace Ixvedor.Library.Performance
{
    /// <summary>
    /// Enumeration of the Performance Counter Types
    /// </summary>
    public enum PerformanceItemType
    {
        /// <summary>
        /// No explicit values are given, so members count from zero in order: AverageBase is 0 and
        /// Unknown is 28. Inserting or reordering members shifts every later number.
        /// </summary>
        AverageBase,
        AverageCount64,
        AverageTimer32,
        CounterDelta32,
        CounterDelta64,
        CounterMultiBase,
        CounterMultiTimer,
        CounterMultiTimer100Ns,
        CounterMultiTimer100NsInverse,
        CounterMultiTimerInverse,
        CounterTimer,
        CounterTimerInverse,
        CountPerTimeInterval32,
        CountPerTimeInterval64,
        ElapsedTime,
        NumberOfItems32,
        NumberOfItems64,
        NumberOfItemsHEX32,
        NumberOfItemsHEX64,
        RateOfCountsPerSecond32,
        RateOfCountsPerSecond64,
        RawBase,
        RawFraction,
        SampleBase,
        SampleCounter,
        SampleFraction,
        Timer100Ns,
        Timer100NsInverse,
        Unknown
    }
}
