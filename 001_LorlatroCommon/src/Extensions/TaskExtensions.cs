/*
 * Attaches a continuation that, only when the task faults, logs each flattened inner exception
 * through the given log.
 */
using System.Threading.Tasks;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;

namespace Lorlatro.Common.Extensions
{
    public static class TaskExtensions
    {
        public static void LogExceptions(this Task task, ILog log)
        {
            // The continuation is not returned, so callers cannot await the logging.
            task.ContinueWith(t =>
            {
                foreach (var e in t.Exception.Flatten().InnerExceptions)
                {
                    log.Error("Task Error", e);
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
