/*
 * Checks both binary searches of SearchableSortedList against the values 1 to 9, stored at
 * positions 0 to 8, so each position is one less than its value.
 */
namespace Ixvedor.Library
{
	using NUnit.Framework;

	/// <summary>
	/// unit tests for <see cref="SearchableSortedList"/>
	/// </summary>
	[TestFixture()]
	public class SearchableSortedListTest
	{
		private SearchableSortedList sl;

		/// <summary>Initializes the test suite.</summary>
		[TestFixtureSetUp()] public void Init()
		{
			// The list is filled only once, so every test reads the same nine entries.
			if (sl == null)
			{
				sl = new SearchableSortedList();
				sl.Add(1);
				sl.Add(2);
				sl.Add(3);
				sl.Add(4);
				sl.Add(5);
				sl.Add(6);
				sl.Add(7);
				sl.Add(8);
				sl.Add(9);
			}
		}

		/// <summary>Test included.</summary>
		[Test()] public void Test1()
		{
			// The first value above 1 is 2, which is at position 1.
			Assert.AreEqual(1, sl.FindFirstGreaterPos(1));
		}

		/// <summary>Test included.</summary>
		[Test()] public void Test2()
		{
			// No value exceeds 9, the last value, so -1 comes back.
			Assert.AreEqual(-1, sl.FindFirstGreaterPos(9));
		}

		/// <summary>Test included.</summary>
		[Test()] public void Test3()
		{
			Assert.AreEqual(6, sl.FindFirstGreaterPos(6));
		}

		/// <summary>Test included.</summary>
		[Test()] public void Test31()
		{
			Assert.AreEqual(8, sl.FindFirstGreaterPos(8));
		}

		/// <summary>Test included.</summary>
		[Test()] public void Test4()
		{
			// No value lies below 1, the first value.
			Assert.AreEqual(-1, sl.FindLastSmallerPos(1));
		}

		/// <summary>Test included.</summary>
		[Test()] public void Test5()
		{
			Assert.AreEqual(5, sl.FindLastSmallerPos(7));
		}

		/// <summary>Test included.</summary>
		[Test()] public void Test51()
		{
			Assert.AreEqual(4, sl.FindLastSmallerPos(6));
		}

		/// <summary>Test included.</summary>
		[Test()] public void Test6()
		{
			// All values are below 10, so the last position, 8, is returned.
			Assert.AreEqual(8, sl.FindLastSmallerPos(10));
		}
	}
}
