/*
 * Java exception that carries a message, an optional cause and a caller-supplied stack trace,
 * which replaces the trace captured at construction.
 */
using System;
using Java.Lang;
using Java.Lang.Reflect;

namespace SurgeonApp.Droid.Helpers
{
    public class LorlatroException : Java.Lang.Exception
    {
		public LorlatroException(string message, StackTraceElement[] stack)
			:base(message)
		{
			this.SetStackTrace (stack);
		}

		public LorlatroException(string message, StackTraceElement[] stack, Throwable cause)
			:base(message,cause)
		{
			this.SetStackTrace (stack);
		}
    }
}
