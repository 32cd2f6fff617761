/*
 * On a locale broadcast, reads the current system locale, raises UserChangedLocale with it, and
 * then logs the change.
 */
using System;
using Android.Content;
using SurgeonApp.Common.Managers;
using Newtonsoft.Json;
using Android.Content.Res;
using Java.Util;

namespace SurgeonApp.Droid.Receivers
{
    [BroadcastReceiver]
    public class LocaleChangeReceiver : BroadcastReceiver
    {
        public event EventHandler UserChangedLocale;

        public class LocaleChangeReceiverEventArgs : EventArgs
        {
            public bool DisplayMessage { get; set; }
            public string Message { get; set; }
            public Java.Util.Locale Locale { get; set; }
        }

        /// <summary>
        /// Raises the event with a null sender and does nothing if no handler is attached; only
        /// Locale is set, while DisplayMessage and Message keep their defaults.
        /// </summary>
        void OnUserChangedLocale(LocaleChangeReceiverEventArgs e)
        {
            if (UserChangedLocale != null)
            {
                UserChangedLocale(null, e);
            }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // The locale comes from the system-wide resources configuration, not from the intent.
            var locale = Resources.System.Configuration.Locale;
            var eventArgs = new LocaleChangeReceiverEventArgs {  Locale = locale };
            OnUserChangedLocale(eventArgs);
            LogManager.Shared.Log("Locale Changed");
        }
    }
}
