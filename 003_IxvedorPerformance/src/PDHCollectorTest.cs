namespace Ixvedor.Performance
{
	using NUnit.Framework;

	[TestFixture]
	public class PDHCollectorTest
	{
		[Test]
		public void Collect()
		{
			WMICollectorTest.Run(new PDHCollector());
		}
	}
}
