/*
 * Receives the app's log-out broadcast and raises UserLoggedOut, passing along an optional title
 * and message for display; the receiver is not exported, so other apps cannot deliver to it.
 */
using System;
using Android.App;
using Android.Content;
using SurgeonApp.Common.Helpers;

namespace SurgeonApp.Droid.Receivers
{
    [BroadcastReceiver(Enabled = true, Exported = false, Name = "com.Lorlatro.SurgeonApp.LogOutReceiver")]
    [IntentFilter(new[] { "com.Lorlatro.SurgeonApp.BROADCAST_LOG_OUT" })]
    public class LogOutReceiver : BroadcastReceiver
    {
        public static string TAG = typeof(LogOutReceiver).Name;

        public event EventHandler<LogOutReceiverEventArgs> UserLoggedOut;

        public override void OnReceive(Context context, Intent intent)
        {
            var eventArgs = new LogOutReceiverEventArgs();
            // The message is marked for display only when both the title and text extras are
            // present; otherwise the args carry DisplayMessage false and null strings, and the
            // event is raised either way with a null sender.
            if (intent.HasExtra("com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TITLE") && intent.HasExtra("com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT"))
            {
                eventArgs.DisplayMessage = true;
                eventArgs.Message = intent.GetStringExtra("com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT");
                eventArgs.Title = intent.GetStringExtra("com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TITLE");
            }
            UserLoggedOut?.Invoke(null, eventArgs);
        }
    }
}
