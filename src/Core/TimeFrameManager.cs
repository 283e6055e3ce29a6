/*
 * An empty class with no state and only a parameterless constructor.
 */
using BRADANIX.Library;

namespace BRADANIX.Core
{
	public class TimeFrameManager
	{
		public TimeFrameManager()
		{
		}
	}
}
