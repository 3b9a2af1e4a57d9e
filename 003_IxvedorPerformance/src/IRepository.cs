/*
 * Defines a store of PerformanceValue samples. Values are added in batches and read back per item
 * as the last sample, a time range, averages or everything. They can also be filtered per category
 * by expression and removed by category and time. Handlers attached to ItemDescriptionProvider
 * supply item descriptions.
 */
using System;
using Ixvedor.Library.Performance;
namespace Ixvedor.Performance
{
	public delegate string ItemDescriptionDelegate(PerformanceItem item);
	public interface IRepository
	{
		/// <summary>
		/// Dispose is a plain member, because IRepository does not extend IDisposable, so a using
		/// statement on an IRepository variable does not compile.
		/// </summary>
		void Dispose();
		void Add(PerformanceValue[] valueList);
		PerformanceValue[] GetLastSample (PerformanceItem item);
		void Clear(string category);
		void Remove(string category, DateTime startTime, DateTime endTime);
		void RemoveBefore(string category, DateTime time);
		void RemoveBefore(DateTime time);
		void RemoveAfter(string category, DateTime time);
		DateTime GetFirstStamp(PerformanceItem item);
		DateTime GetLastStamp(PerformanceItem item);
		DateTime GetFirstStamp();
		DateTime GetLastStamp();
		PerformanceValue[] GetData(PerformanceItem item, DateTime start, DateTime end);
		PerformanceValue[] GetAverageData(PerformanceItem item);
		PerformanceValue[] GetAllData(PerformanceItem item);
		PerformanceValue[] Select(string category, string filterExpression);
		int GetBigestSampleNo();
		event ItemDescriptionDelegate ItemDescriptionProvider;
		string GetItemDescription(PerformanceItem item);
	}
}
