/*
 * Exposes a settable callback that receives an exception and a string.
 */
using System;

namespace Lorlatro.Common.Extensions
{
	public interface IHttpTimeOut
	{
		Action<Exception, string> OnTimeOut { get; set; }
	}
}
