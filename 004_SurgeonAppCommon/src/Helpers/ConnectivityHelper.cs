/*
 * Treats the API as reachable whenever the connectivity plugin reports any network connection.
 */
using Plugin.Connectivity;
using CommonServiceLocator;
using Lorlatro.Common.Interfaces;

namespace SurgeonApp.Common.Helpers
{
    public class ConnectivityHelper
    {
        public static bool CanConnectToAPI()
        {
            return CrossConnectivity.Current.IsConnected;
        }
    }
}
