/*
 * Logging contract with debug, info and error messages, elapsed-time entries and start and finish
 * markers. Every method ends with caller-information parameters, so C# fills in the calling
 * member's name and source location when the caller leaves them out.
 */
namespace Lorlatro.Common.Interfaces
{
	#region using statements

    using System;
    using System.Runtime.CompilerServices;

	#endregion using statements

	public interface ILog
	{
		#region public properties

		/// <summary>
		/// Shared is an instance member, so an ILog instance is needed before it can be read.
		/// </summary>
		ILog Shared { get; }

		#endregion public properties
        /// <summary>
        /// Pass only the message; supplying the trailing arguments explicitly overrides the values
        /// taken from the call site.
        /// </summary>
        void Debug(string message,
                   [CallerMemberName] string methodName = null,
                   [CallerFilePath] string sourceFilePath = "",
                   [CallerLineNumber] int sourceLineNumber = 0);

        void Info(string message,
                  [CallerMemberName] string methodName = null,
                  [CallerFilePath] string sourceFilePath = "",
                  [CallerLineNumber] int sourceLineNumber = 0);

        void Error(string message, Exception ex,
                   [CallerMemberName] string methodName = null,
                   [CallerFilePath] string sourceFilePath = "",
                   [CallerLineNumber] int sourceLineNumber = 0);

        void LogTime(TimeSpan ts, [CallerMemberName] string methodName = null,
                   [CallerFilePath] string sourceFilePath = "",
                   [CallerLineNumber] int sourceLineNumber = 0);

        void LogStart([CallerMemberName] string methodName = null,
                      [CallerFilePath] string sourceFilePath = "",
                      [CallerLineNumber] int sourceLineNumber = 0);

        void LogFinish([CallerMemberName] string methodName = null,
                       [CallerFilePath] string sourceFilePath = "",
                       [CallerLineNumber] int sourceLineNumber = 0);

        /// <summary>
        /// Overload of LogFinish that also records an elapsed TimeSpan.
        /// </summary>
        void LogFinish(TimeSpan ts, [CallerMemberName] string methodName = null,
                       [CallerFilePath] string sourceFilePath = "",
                       [CallerLineNumber] int sourceLineNumber = 0);

    }
}
