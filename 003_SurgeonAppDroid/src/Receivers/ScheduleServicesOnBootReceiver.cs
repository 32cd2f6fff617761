/*
 * Runs after device boot. It logs the boot and, when the stored authentication token is non-empty,
 * starts the alarm scheduling job; with no token it only logs. In developer mode it first posts a
 * message to a Slack webhook naming this receiver, the user id and the device name.
 */
using System;
using Android.App;
using Android.Content;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Services;
using SurgeonApp.Droid.ViewModels;
using Lorlatro.Common.Helpers;
using Xamarin.Android.Net;

namespace SurgeonApp.Droid.Receivers
{
    [BroadcastReceiver(Enabled = true, Exported = true, Name = "com.Lorlatro.SurgeonApp.ScheduleServicesOnBootReceiver", Permission = "RECEIVE_BOOT_COMPLETED")]
    [IntentFilter(new[] { Android.Content.Intent.ActionBootCompleted })]
    public class ScheduleServicesOnBootReceiver : BroadcastReceiver
    {
        public static readonly string TAG = "ScheduleServicesOnBootReceiver";

        public override void OnReceive(Context context, Intent intent)
        {
            LogManager.Shared.Log("BOOT_COMPLETE");
            // A null or empty token is treated as no user being logged in.
            if (!String.IsNullOrEmpty(Lorlatro.Common.Helpers.Settings.AuthenticationToken))
            {
                LogManager.Shared.Log("OnReceive, user is logged in.");
                if(Lorlatro.Common.Helpers.Settings.DeveloperMode)
                {
                    var android = new SurgeonApp.Droid.Interfaces.AndroidDevice();
                    var slackClient = new SlackClient(new System.Uri("https://hooks.slack.com/services/SLACK_WEBHOOK_PLACEHOLDER"));
                    var message = string.Format("{0}: BOOT_COMPLETE - Scheduling job for {1} on device: {2}", TAG, Lorlatro.Common.Helpers.Settings.UserId, android.DeviceName());
                    // The send task is started and discarded, so scheduling below does not wait
                    // for it and a failed send is not observed here.
                    _ = slackClient.SendMessageAsync(message);   
                }
                JobServiceManager.RunJobService<ScheduleAlarmsJobService>(context, ScheduleAlarmsJobService.TAG, JobParameter.Default());
            }

        }
    }
}
