/*
 * Runs after the app package is replaced by an update. It first cancels every job the app had
 * scheduled, then reschedules the alarm job only for a logged-in user. If the device is online, it
 * starts a content update job that creates the database. If offline, it runs a local SQL update
 * script directly. Cancelling comes first so it does not remove the jobs started afterwards.
 */
using System;
using Android.App;
using Android.Content;
using Plugin.Connectivity;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Services;
using SurgeonApp.Droid.ViewModels;
using Android.OS;
using Lorlatro.Common.Interfaces;

namespace SurgeonApp.Droid.Receivers
{
    [BroadcastReceiver(Enabled = true, Exported = true, Name = "com.Lorlatro.SurgeonApp.ApplicationUpdatedBroadcastReceiver")]
    [IntentFilter(new[] { "android.intent.action.MY_PACKAGE_REPLACED" })]
    public class OnUpdatedBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            //handle all jobs sceduled by this app
            JobServiceManager.CancelAll(context);

            if (ViewModelLocator.Shared.IAccountManager.IsLoggedIn())
                JobServiceManager.RunJobService<ScheduleAlarmsJobService>(context, ScheduleAlarmsJobService.TAG, JobParameter.Default());

            if (CrossConnectivity.Current.IsConnected)
            {
                // Online, the content update job is started with CreateDatabase set.
                JobServiceManager.RunJobService<ContentUpdateJobService>(context, ContentUpdateJobService.TAG, new JobParameter
                {
                    CreateDatabase = true
                });
            }
            else
            {
                // Run the 1.9 db update for people who have the internet problems if they get the update. 
                try
                {
                    // The asset repository is resolved from the service locator and runs the named
                    // SQL script.
                    var asset = CommonServiceLocator.ServiceLocator.Current.GetInstance<IAssetRepository>();
                    asset.RunUpdateScript("1_9_0_Update.sql");
                    // Marks the content build version setting true after the script; if either
                    // step throws, the exception is swallowed and this setting is left as it was.
                    Lorlatro.Common.Helpers.Settings.CustomSettings(Lorlatro.Common.Helpers.Settings.ContentBuildVersion, true);

                }
                catch (Exception ignored)
                {
                    // Intentionally blank
                }
            }

        }
    }
}
