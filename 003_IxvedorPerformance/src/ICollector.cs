/*
 * Defines the collector contract. Start, Stop, Suspend and Resume drive collection and each
 * returns a Message. Add, remove and set calls change the held PerformanceItem set, and the name
 * queries help build items. Events report collected data, errors and changes.
 */
using Ixvedor.Library;
using Ixvedor.Library.Performance;
namespace Ixvedor.Performance
{
	/// <summary>
	/// The underlying long values run from 0 (AddItem) to 3 (SetItems).
	/// </summary>
	public enum CollectorOperation : long
	{
		AddItem,
		RemoveItem,
		RemoveAllItems,
		SetItems
	};
	public interface ICollector
	{
		event CollectorEventHandler CollectorEvent;
		event CollectorErrorHandler CollectorError;
		event CollectorChangedEventHandler CollectorChanged;
		Message Start();
		Message Stop();
		Message Suspend();
		Message Resume();
		void SetItems(PerformanceItem[] items);
        PerformanceItem[] GetItems();
        void AddItem(PerformanceItem item);
        void RemoveItem(PerformanceItem item);
        void RemoveAllItems();
        bool Contains(PerformanceItem item);
        string[] GetCategories();
        string[] GetCounters(string category);
        string[] GetInstanceNames(string category);
        string[] GetAllInstanceNames(string category);
        string GetDescription(PerformanceItem item);
        void ForceCollect();
        int CollectionInterval
		{
			get;
			set;
		}
	}
}
