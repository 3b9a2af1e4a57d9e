using System;

namespace Ixvedor.Performance
{

	/// <summary>
	/// Constants defining properties for the PerformanceItem class.
	/// </summary>
	public class Data
	{
		private Data(){}

		//attribute strings
		/// <summary>
		/// Attribute for time property
		/// </summary>
		public static readonly string TIME = 
			"SAMPLE_TIME";
		/// <summary>
		/// Attribute for instance property
		/// </summary>
		public static readonly string INSTANCE = 
			"SAMPLE_INSTANCE";
		/// <summary>
		/// Attribute for counter property
		/// </summary>
		public static readonly string COUNTER =
			"SAMPLE_COUNTER";
		/// <summary>
		/// Attribute for value property
		/// </summary>
		public static readonly string VALUE = 
			"SAMPLE_VALUE";
		/// <summary>
		/// An empty instance name stands for an item that has no instance.
		/// </summary>
		public static readonly string NO_INSTANCE = "";
	}
}
