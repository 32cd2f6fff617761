/*
 * Wraps the Firebase JobDispatcher so jobs can be scheduled, run once or cancelled by tag,
 * creating a new dispatcher from the context on every call.
 */
using Android.Content;
using Firebase.JobDispatcher;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Droid.Services
{
	public static class JobServiceManager
	{
		public static void CancelAll(Context context)
		{
			var dispatcher = context.CreateJobDispatcher();
			dispatcher.CancelAll();
		}

		public static void CancelJobService(Context context, string id)
		{
			var dispatcher = context.CreateJobDispatcher();
			dispatcher.Cancel(id);
		}

		/// <summary>
		/// The two window values are in seconds. The job recurs, replaces any job that has the same
		/// tag, lasts across reboots, retries with exponential backoff and runs only while some
		/// network is connected.
		/// </summary>
		public static void ScheduleJobService<T>(Context context, string id, int executionWindowStart, int executionWindowEnd, JobParameter jobParameter) where T : BaseJobService
		{
			var dispatcher = context.CreateJobDispatcher();
			var job = dispatcher.NewJobBuilder()
		                        .SetService<T>(id)
                                .SetExtras(jobParameter.GetBundle())
		                        .SetRecurring(true)
		                        .SetReplaceCurrent(true)
		                        .SetTrigger(Trigger.ExecutionWindow(executionWindowStart, executionWindowEnd))
		                        .SetLifetime(Lifetime.Forever)
		                        .SetRetryStrategy(RetryStrategy.DefaultExponential)
		                        .SetConstraints(Constraint.OnAnyNetwork)
		                        .Build();
			dispatcher.Schedule(job);
		}

		public static void RunJobService<T>(Context context, string id, JobParameter jobParameter) where T : JobService
		{
			var dispatcher = context.CreateJobDispatcher();
            var job = dispatcher.NewJobBuilder()
                                .SetService<T>($"{id}:temp")
                                .SetExtras(jobParameter.GetBundle())
                                .SetRecurring(false)
                                .SetReplaceCurrent(false)
                                .SetTrigger(Trigger.Now)
                                .SetConstraints(Constraint.OnAnyNetwork)
                                .Build();
			// MustSchedule throws if the dispatcher cannot schedule the job, rather than returning
			// a result code as Schedule does.
			dispatcher.MustSchedule(job);
		}
	}
}
