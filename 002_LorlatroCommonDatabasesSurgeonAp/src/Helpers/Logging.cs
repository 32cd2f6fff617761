/*
 * Gives the SurgeonApp database code an ILog implementation and extension methods for reporting
 * exceptions; every logging method here accepts its message and caller details and returns without
 * using them. Callers reach it through the lazily created Shared instance, either directly or
 * through the LoggingExtensions Error methods, which forward to the matching Error overload.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;
using SQLite;

namespace Lorlatro.Common.Databases.SurgeonApp.Helpers
{
    internal class Logging : ManagerBase<Logging>, ILog
    {
        private static string Application_Name = "Surgeon App";
        private static Logging _shared;
        public static Logging Shared
        {
            // The instance is created on the first read and reused afterwards, so every caller
            // shares one Logging object.
            get { return _shared ?? (_shared = new Logging()); }
        }

        /// <summary>
        /// Explicit interface member, so code holding an ILog gets the same instance as
        /// Logging.Shared.
        /// </summary>
        ILog ILog.Shared
        {
            get { return Shared; }
        }

        /// <summary>
        /// When the caller leaves out methodName, sourceFilePath and sourceLineNumber, the compiler
        /// fills them in at each call site.
        /// </summary>
        public void Debug(string message, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void Report(Exception ex, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void Error(string message, Exception ex, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void Error(Exception ex, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        /// <summary>
        /// Takes the SQL text alongside the SQLiteException; the body uses neither.
        /// </summary>
        public void Error(SQLiteException ex, string sql, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void LogTime(TimeSpan ts, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void LogStart([CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void LogFinish([CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void LogFinish(TimeSpan ts, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void Info(string message, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        /// <summary>
        /// The action given to ForEach is empty, so no item is written anywhere.
        /// </summary>
        public void Dump(IEnumerable<string> list)
        {
            list.ForEach(obj => { });
        }
    }
}

namespace Lorlatro.Common.Databases.SurgeonApp
{
    using Lorlatro.Common.Databases.SurgeonApp.Helpers;

    /// <summary>
    /// Lets the repositories report a caught exception as exc.Error(), through the shared logger.
    /// </summary>
    internal static class LoggingExtensions
    {
        public static void Error(this Exception ex, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The caller details are passed on explicitly; otherwise the compiler would fill them
            // with this extension method's own name, file and line instead of those of the code
            // that called exc.Error().
            Logging.Shared.Error(ex, methodName, sourceFilePath, sourceLineNumber);
        }

        public static void Error(this SQLiteException ex, string sql, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Same forwarding for SQLite errors, with the failing SQL passed along with the
            // exception.
            Logging.Shared.Error(ex, sql, methodName, sourceFilePath, sourceLineNumber);
        }
    }
}
