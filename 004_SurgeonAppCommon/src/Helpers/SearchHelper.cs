/*
 * Search access is always granted, while online search depends only on the network connection
 * flag.
 */
using Lorlatro.Common.Interfaces;

namespace SurgeonApp.Common.Helpers
{
	public class SearchHelper
	{
		public static bool UserHasAcceessToSearchService()
		{
			return true;
		}

		public static bool IsOnlineSearchAvailable()
		{
			return ConnectivityHelper.CanConnectToAPI();
		}
	}
}
