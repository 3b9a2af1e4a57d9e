namespace Ixvedor.Library
{
	using System.Collections;

	/// <summary>
	/// Subclass of <see cref="SortedList"/> for integer keys with additional search capabilities.
	/// </summary>
	public class SearchableSortedList : SortedList
	{
		/// <summary>
		/// Finds the first position in the range whose value is greater than the given argument.
		/// If none is found, -1 is returend.
		/// </summary>
		/// <param name="value">The value to be compared against</param>
		/// <returns>The position whose value is the first whose value is larger than <paramref name="value"/> or -1 if there is none such</returns>
		public int FindFirstGreaterPos(int value)
		{
			// Searches the whole list. An empty list passes right = -1, and the base case then
			// reads index -1, so callers must not search an empty list.
			return FindFirstGreaterPos(value, 0, base.Count - 1);
		}

		private int FindFirstGreaterPos(int value, int left, int right)
		{
			// Once the range shrinks to one slot, the answer is either that slot or -1. Values are
			// compared, not keys, which holds because Add(int) stores each key as its own value.
			if (left >= right)
			{
				return (value < (int)GetByIndex(right) ? left : -1);
			}

			int middle = (left + right) / 2;
			int middleValue = (int)GetByIndex(middle);
			if (value < middleValue)
				return FindFirstGreaterPos(value, left, middle);
			return FindFirstGreaterPos(value, middle + 1, right);
		}

		/// <summary>
		/// Finds the last position in the range whose value is smaller than the given argument.
		/// If none is found, -1 is returend.
		/// </summary>
		/// <param name="value">The value to be compared against</param>
		/// <returns>The position whose value is the last whose value is smaller than <paramref name="value"/> or -1 if there is none such</returns>
		public int FindLastSmallerPos(int value)
		{
			// Same empty-list rule as FindFirstGreaterPos: with Count 0, right is -1 and the base
			// case reads index -1.
			return FindLastSmallerPos(value, 0, base.Count - 1);
		}

		private int FindLastSmallerPos(int value, int left, int right)
		{
			if (left >= right)
			{
				// The recursion can stop one slot past the answer, so the slot just before left is
				// checked too. Example on 1..9 with value 6: the range ends on index 5 (value 6),
				// and index 4 (value 5) is returned.
				if (value > (int)GetByIndex(left)) { return left; }
				if (left > 0 && value > (int)GetByIndex(left-1)) { return left-1; }
				return -1;
			}

			int middle = (left + right) / 2;
			int middleValue = (int)GetByIndex(middle);
			// Equal values go left, because the answer must be strictly smaller than value.
			if (value <= middleValue)
				return FindLastSmallerPos(value, left, middle);
			return FindLastSmallerPos(value, middle + 1, right);
		}

		/// <summary>Convenience method to add a key-value pair where key and value are the same given int value.</summary>
		public void Add(int val)
		{
			base.Add(val, val);
		}
	}
}
