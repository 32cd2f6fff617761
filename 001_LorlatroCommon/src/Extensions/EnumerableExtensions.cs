/*
 * Joins strings with a bare comma and no escaping; e.g. a and b give "a,b", and an empty sequence
 * gives an empty string.
 */
using System.Collections.Generic;
namespace Lorlatro.Common.Extensions
{
    public static class EnumerableExtensions
    {
        public static string ToCommaSeparatedList(this IEnumerable<string> list)
        {
            return string.Join(",", list);
        } 
    }
}
