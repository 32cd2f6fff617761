using System;
using Android.App;
using Android.Runtime;
using CommonServiceLocator;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Droid.ViewModels;

namespace SurgeonApp.Droid
{
    /// <summary>
    /// Created before any activity, receiver or job service, so every entry point (the launcher,
    /// a link, a broadcast, a scheduled job) finds the services registered, the tracking choice
    /// applied, SQLite ready and the device's language recorded.
    /// </summary>
    [Application(Name = "com.Lorlatro.SurgeonApp.SurgeonApplication", Label = "@string/APP_NAME")]
    public class SurgeonApplication : Application
    {
        public SurgeonApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // The locator's constructor registers the platform services and points the service
            // locator at them; LogManager and the view models resolve through it.
            var locator = ViewModelLocator.Shared;

            // The user's tracking choice holds from the start, as it does after a sign-in.
            ServiceLocator.Current.GetInstance<IAnalytics>().SetEnabled(Settings.AllowTraking);

            // Initialize SQLiteBattery
            SQLitePCL.Batteries_V2.Init();

            // Content is built and searched for the device's language; nothing else records it.
            Settings.Locale = Resources.Configuration.Locale.Language;
        }
    }
}
