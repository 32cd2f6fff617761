// A stand-in of the Android host for running the app on a plain .NET machine: the Firebase
// JobDispatcher (jobs, triggers, constraints and the job service), replacing the
// Xamarin.Firebase.JobDispatcher binding. Scheduled jobs are kept in Android.Host.Device.Jobs,
// where the host can run one (Device.RunJob); a job triggered now runs at once on the UI thread.
// Only the members the app calls are here.
using System;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.OS;

namespace Firebase.JobDispatcher
{
    public static class Lifetime
    {
        public const int UntilNextBoot = 1;
        public const int Forever = 2;
    }

    public static class Constraint
    {
        public const int OnUnmeteredNetwork = 1;
        public const int OnAnyNetwork = 2;
        public const int DeviceCharging = 4;
        public const int DeviceIdle = 8;
    }

    /// <summary>When a job may run: now, or within a window of seconds after it is scheduled.</summary>
    public sealed class JobTrigger
    {
        internal JobTrigger(int windowStart, int windowEnd)
        {
            WindowStart = windowStart;
            WindowEnd = windowEnd;
        }

        public int WindowStart { get; }
        public int WindowEnd { get; }
        public bool IsImmediate => WindowStart == 0 && WindowEnd == 0;
    }

    public static class Trigger
    {
        public static readonly JobTrigger Now = new JobTrigger(0, 0);

        public static JobTrigger ExecutionWindow(int windowStart, int windowEnd)
        {
            if (windowStart < 0 || windowEnd < windowStart)
                throw new ArgumentException("Window start can't be negative or after the window end");
            return new JobTrigger(windowStart, windowEnd);
        }
    }

    public sealed class RetryStrategy
    {
        public const int RetryPolicyExponential = 1;
        public const int RetryPolicyLinear = 2;

        RetryStrategy(int policy, int initialBackoff, int maximumBackoff)
        {
            Policy = policy;
            InitialBackoff = initialBackoff;
            MaximumBackoff = maximumBackoff;
        }

        public int Policy { get; }
        public int InitialBackoff { get; }
        public int MaximumBackoff { get; }

        public static readonly RetryStrategy DefaultExponential = new RetryStrategy(RetryPolicyExponential, 30, 3600);
        public static readonly RetryStrategy DefaultLinear = new RetryStrategy(RetryPolicyLinear, 30, 3600);
    }

    public interface IJobParameters
    {
        string Tag { get; }
        Bundle Extras { get; }
        Type Service { get; }
    }

    /// <summary>A scheduled piece of work: which service runs it, when, and with what extras.</summary>
    public sealed class Job : IJobParameters
    {
        Job()
        {
        }

        public string Tag { get; private set; }
        public Type Service { get; private set; }
        public Bundle Extras { get; private set; }
        public bool Recurring { get; private set; }
        public bool ReplaceCurrent { get; private set; }
        public JobTrigger Trigger { get; private set; }
        public int Lifetime { get; private set; }
        public RetryStrategy RetryStrategy { get; private set; }
        public int[] Constraints { get; private set; }
        public DateTime ScheduledAt { get; internal set; }

        /// <summary>Set when a run has finished; NeedsReschedule as its service reported.</summary>
        public bool Finished { get; internal set; }
        public bool NeedsReschedule { get; internal set; }

        public sealed class Builder
        {
            readonly Job job = new Job { Extras = new Bundle(), Trigger = JobDispatcher.Trigger.Now, Lifetime = JobDispatcher.Lifetime.UntilNextBoot, RetryStrategy = RetryStrategy.DefaultExponential, Constraints = new int[0] };

            internal Builder()
            {
            }

            public Builder SetService<T>(string tag) where T : JobService
            {
                job.Service = typeof(T);
                job.Tag = tag;
                return this;
            }

            public Builder SetTag(string tag) { job.Tag = tag; return this; }
            public Builder SetExtras(Bundle extras) { job.Extras = extras ?? new Bundle(); return this; }
            public Builder SetRecurring(bool recurring) { job.Recurring = recurring; return this; }
            public Builder SetReplaceCurrent(bool replaceCurrent) { job.ReplaceCurrent = replaceCurrent; return this; }
            public Builder SetTrigger(JobTrigger trigger) { job.Trigger = trigger; return this; }
            public Builder SetLifetime(int lifetime) { job.Lifetime = lifetime; return this; }
            public Builder SetRetryStrategy(RetryStrategy retryStrategy) { job.RetryStrategy = retryStrategy; return this; }
            public Builder SetConstraints(params int[] constraints) { job.Constraints = constraints ?? new int[0]; return this; }

            public Job Build()
            {
                if (job.Service == null || string.IsNullOrEmpty(job.Tag))
                    throw new ValidationException("A job needs a service and a tag");
                if (job.Recurring && job.Trigger.IsImmediate)
                    throw new ValidationException("A recurring job can't have an immediate trigger");
                return job;
            }
        }
    }

    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message)
        {
        }
    }

    /// <summary>Schedules jobs on the device (kept in Device.Jobs).</summary>
    public sealed class FirebaseJobDispatcher : Java.Lang.Object
    {
        public const int ScheduleResultSuccess = 0;
        public const int CancelResultSuccess = 0;

        internal FirebaseJobDispatcher()
        {
        }

        public Job.Builder NewJobBuilder() => new Job.Builder();

        /// <summary>
        /// Constraints, lifetime and retry strategy are stored but never checked or applied. The
        /// result is always success, where the real dispatcher can report errors such as having no
        /// driver available.
        /// </summary>
        public int Schedule(Job job)
        {
            var jobs = Device.Current.Jobs;
            lock (jobs)
            {
                var index = jobs.FindIndex(j => j.Tag == job.Tag);
                if (index >= 0 && !job.ReplaceCurrent)
                    return ScheduleResultSuccess;
                job.ScheduledAt = DateTime.UtcNow;
                if (index >= 0)
                    jobs[index] = job;
                else
                    jobs.Add(job);
            }
            Device.Current.JobScheduled(job);
            return ScheduleResultSuccess;
        }

        public void MustSchedule(Job job)
        {
            if (Schedule(job) != ScheduleResultSuccess)
                throw new ScheduleFailedException();
        }

        public int Cancel(string tag)
        {
            lock (Device.Current.Jobs)
                Device.Current.Jobs.RemoveAll(j => j.Tag == tag);
            return CancelResultSuccess;
        }

        public int CancelAll()
        {
            lock (Device.Current.Jobs)
                Device.Current.Jobs.Clear();
            return CancelResultSuccess;
        }

        public class ScheduleFailedException : Exception
        {
        }
    }

    public static class FirebaseJobDispatcherExtensions
    {
        /// <summary>
        /// The context is not used and no Google Play driver is created; scheduled jobs go to
        /// Device.Current.Jobs instead.
        /// </summary>
        public static FirebaseJobDispatcher CreateJobDispatcher(this Context context) => new FirebaseJobDispatcher();
    }

    /// <summary>The service that does a job's work. OnStartJob returns true while work goes on in the background.</summary>
    public abstract class JobService : Android.App.Service
    {
        public abstract bool OnStartJob(IJobParameters jobParameters);

        public abstract bool OnStopJob(IJobParameters jobParameters);

        /// <summary>Tells the dispatcher the job's work is done.</summary>
        public void JobFinished(IJobParameters jobParameters, bool needsReschedule)
        {
            if (jobParameters is Job job)
            {
                job.NeedsReschedule = needsReschedule;
                job.Finished = true;
            }
            Device.Current.JobFinished(jobParameters, needsReschedule);
        }
    }
}
