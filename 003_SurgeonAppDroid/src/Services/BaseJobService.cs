/*
 * Shared base for the app's Firebase JobDispatcher services. The dispatcher's start and stop
 * callbacks are forwarded to the abstract Start and Stop methods that each job implements.
 * Subclasses also get helpers that report their progress through the shared NotificationManager
 * and send short text messages through a Slack client that all jobs share.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Firebase.JobDispatcher;
using Plugin.Connectivity;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Interfaces;
using NotificationManager = SurgeonApp.Common.Managers.NotificationManager;

namespace SurgeonApp.Droid.Services
{
    public abstract class BaseJobService : JobService
    {
        private static SlackClient client;
        /// <summary>
        /// The static field is created on the first access and then shared by every job service
        /// instance and subclass.
        /// </summary>
        protected static SlackClient Client
        {
            get
            {
                if (client == null)
                {
                    client = new SlackClient(new Uri("https://hooks.slack.com/services/YOUR_WORKSPACE_ID/YOUR_CHANNEL_ID/YOUR_WEBHOOK_TOKEN"));
                }
                return client;
            }
        }

        private static AndroidDevice device;
        /// <summary>
        /// Created lazily like Client and shared across all jobs. Subclasses use it only to read
        /// the device name for log text.
        /// </summary>
        protected static AndroidDevice Device
        {
            get
            {
                if (device == null)
                {
                    device = new AndroidDevice();
                }
                return device;
            }
        }

        public override bool OnStartJob(Firebase.JobDispatcher.IJobParameters jobParameters)
        {
            // The returned bool tells the dispatcher whether work is still running after this
            // call; a job that returns true must call JobFinished itself later.
            return Start(jobParameters);
        }

        public override bool OnStopJob(Firebase.JobDispatcher.IJobParameters jobParameters)
        {
            // The returned bool tells the dispatcher whether the stopped job should be
            // rescheduled.
            return Stop(jobParameters);
        }

        protected abstract bool Start(Firebase.JobDispatcher.IJobParameters jobParameters);

        protected abstract bool Stop(Firebase.JobDispatcher.IJobParameters jobParameters);

        protected void BroadcastStatus(ContentBuildEventArgs args)
        {
            // All three overloads send their event args to the same shared NotificationManager,
            // which does the fan-out to listeners.
            ManagerBase<NotificationManager>.Shared.Broadcast(args);
        }

        protected void BroadcastStatus(FeatureBuildEventArgs args)
        {
            ManagerBase<NotificationManager>.Shared.Broadcast(args);
        }

        protected void BroadcastStatus(CheckUserEventArgs args)
        {
            ManagerBase<NotificationManager>.Shared.Broadcast(args);
        }        

        protected static void SendMessage(string message)
        {
            // The task is started but not awaited, so callers return at once and the send result
            // is never observed.
            Task.Run(async () =>
            {
                return await Client.SendMessageAsync(message);
            });
        }
    }
}
