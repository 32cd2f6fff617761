/*
 * Exposes a settable callback that receives a string-to-string header dictionary.
 */
using System.Collections.Generic;

namespace Lorlatro.Common.Extensions
{
	public interface IHttpResponseHeader
	{
		System.Action<Dictionary<string, string>> UpdateHeaders { get; set; }
	}
}
