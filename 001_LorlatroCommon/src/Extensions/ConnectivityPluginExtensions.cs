/*
 * Reduces a set of connection types to a single label, checked in priority order: WiFi, then
 * Cellular, then Wimax.
 */
using System.Collections.Generic;
using System.Linq;
using Plugin.Connectivity.Abstractions;

namespace Lorlatro.Common.Extensions
{
    public static class ConnectivityPluginExtensions
    {
        public static string DescriptionForConnection(this IEnumerable<ConnectionType> types)
        {
            if (types.Contains(ConnectionType.WiFi))
            {
                return "WiFi";
            }
            if (types.Contains(ConnectionType.Cellular))
            {
                return "Cellular";
            }
            if (types.Contains(ConnectionType.Wimax))
            {
                return "Wimax";
            }

            // Reached for an empty set or one holding only other types; a set holding both WiFi
            // and Cellular has already returned WiFi above.
            return "None";
        }
    }
}
