/*
 * Lets counter collectors list and check the instance names of their category.
 */
using Ixvedor.Library.Performance;

namespace Ixvedor.Performance
{
	internal interface IWMICategory
	{
		string[] WMIInstanceNames {get;}
		bool WMIInstanceExists(string instanceName);
	}
}
