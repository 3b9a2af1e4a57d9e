/*
 * Combines a stored average with a newly measured value into one average, weighting each by the
 * time it covers, and checks the arithmetic with NUnit tests. AverageValue chooses a formula by
 * performance item type, but the result is actually computed in TimeProportionalAverage.
 */
namespace Ixvedor.Performance {

	using System;
	using Ixvedor.Library.Performance;
	using NUnit.Framework; 

	/// <summary>
	/// Summary description for AverageCalculator.
	/// </summary>
	public class AverageCalculator {

		/// <summary>
		/// Calculates a new average value based on current values history info.
		/// </summary>
		/// <param name="avg">Average value</param>
		/// <param name="avgSpan">Time span the average has been collecting data</param>
		/// <param name="crt">Current value</param>
		/// <param name="crtSpan">Elapsted time between now and last calculated average</param>
		/// <param name="type">Type of performance value</param>
		/// <param name="sampleCount">Number of samples gathered to compute crt</param>
		/// <returns>The newly computed average value.</returns>
		public static double AverageValue(double avg, TimeSpan avgSpan, double crt, TimeSpan crtSpan, PerformanceItemType type, long sampleCount) {
			double avgValue = 0;
			// Each case, and the default, calls the same time-weighted mean, so the result is the
			// same for every type.
			switch (type) {

				case PerformanceItemType.RawFraction :
					avgValue = TimeProportionalAverage(avg, avgSpan, crt, crtSpan);
					break;
				case PerformanceItemType.NumberOfItems64 :
					avgValue = TimeProportionalAverage(avg, avgSpan, crt, crtSpan);
					break;
				case PerformanceItemType.NumberOfItems32 :
					avgValue = TimeProportionalAverage(avg, avgSpan, crt, crtSpan);
					break;
				case PerformanceItemType.RateOfCountsPerSecond32 :
					avgValue = TimeProportionalAverage(avg, avgSpan, crt, crtSpan);
					break;
				case PerformanceItemType.RateOfCountsPerSecond64 :
					avgValue = TimeProportionalAverage(avg, avgSpan, crt, crtSpan);
					break;
				case PerformanceItemType.Timer100Ns : 
					avgValue = TimeProportionalAverage(avg, avgSpan, crt, crtSpan);
					break;
				case PerformanceItemType.ElapsedTime :
					avgValue = TimeProportionalAverage(avg, avgSpan, crt, crtSpan);
					break;
				default :
					avgValue = TimeProportionalAverage(avg, avgSpan, crt, crtSpan);
					break;
			}
			return avgValue;
		}


		/// <summary>
		/// Weights each value by its span in seconds, so avg 4 over 1 s and crt 10 over 2 s give
		/// (4*1 + 10*2) / 3 = 8. A zero avgSpan returns crt, and this also holds when both spans
		/// are zero. A zero crtSpan returns avg, so neither span is zero when the division is
		/// reached.
		/// </summary>
		private static double TimeProportionalAverage(double avg, TimeSpan avgSpan, double crt, TimeSpan crtSpan) {
			if (avgSpan.TotalSeconds == 0) return crt;
			if (crtSpan.TotalSeconds == 0) return avg;
			return (avg * avgSpan.TotalSeconds + crt * crtSpan.TotalSeconds) / (avgSpan.TotalSeconds + crtSpan.TotalSeconds);
		}
	}

	[TestFixture]
	public class AverageCalculatorTest {

		[Test]
		public void TestTimeProportionalAverage() {
			// An average with no time behind it is replaced by the current value, and equal values
			// give the same value whatever the weights.
			double avg = AverageCalculator.AverageValue(0, new TimeSpan(0, 0, 0), 1, new TimeSpan(0, 0, 1), PerformanceItemType.RawFraction, 1);
			Assert.AreEqual(1.0, avg);
			avg = AverageCalculator.AverageValue(2, new TimeSpan(0, 0, 1), 2, new TimeSpan(0, 0, 1), PerformanceItemType.RawFraction, 2);
			Assert.AreEqual(2.0, avg);
			avg = AverageCalculator.AverageValue(3, new TimeSpan(0, 0, 1), 0, new TimeSpan(0, 0, 0), PerformanceItemType.RawFraction, 2);
			Assert.AreEqual(3.0, avg);
			avg = AverageCalculator.AverageValue(4, new TimeSpan(0, 0, 1), 10, new TimeSpan(0, 0, 2), PerformanceItemType.RawFraction, 2);
			Assert.AreEqual(8.0, avg);
		}

		[Test]
		public void TestTimeProportionalAverage2() {
			double avg = AverageCalculator.AverageValue(0, new TimeSpan(0, 0, 0), 1, new TimeSpan(0, 0, 1), PerformanceItemType.RawFraction, 1);
			Assert.AreEqual(1.0, avg);
			// Each step feeds the previous result back with a 1 s avgSpan, so the history always
			// counts as one second: (1 + 2) / 2 = 1.5, then a zero span keeps 1.5, then (1.5*1 +
			// 6.5*3) / 4 = 5.25.
			avg = AverageCalculator.AverageValue(avg, new TimeSpan(0, 0, 1), 2, new TimeSpan(0, 0, 1), PerformanceItemType.RawFraction, 2);
			Assert.AreEqual(1.5, avg);
			avg = AverageCalculator.AverageValue(avg, new TimeSpan(0, 0, 1), 0, new TimeSpan(0, 0, 0), PerformanceItemType.RawFraction, 2);
			Assert.AreEqual(1.5, avg);
			avg = AverageCalculator.AverageValue(avg, new TimeSpan(0, 0, 1), 6.5, new TimeSpan(0, 0, 3), PerformanceItemType.RawFraction, 2);
			Assert.AreEqual(5.25, avg);
		}
	}

}
