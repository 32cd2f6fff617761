/*
 * Builds a query string by appending URL-encoded key=value pairs, joined with &, to baseUrl.
 * Entries with null or whitespace values are skipped; e.g. q = a b gives /find?q=a+b.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
namespace Lorlatro.Common.Helpers
{
    public static class DictionaryExtensions
    {
        public static string ToQueryString(this Dictionary<string, string> dict,string baseUrl)
        {
            return string.Format("{0}?{1}", baseUrl, string.Join("&", dict.Keys.Where(key=>!string.IsNullOrWhiteSpace(dict[key])).Select(key => string.Format("{0}={1}", WebUtility.UrlEncode(key), WebUtility.UrlEncode(dict[key])))));
        }
    }
}
