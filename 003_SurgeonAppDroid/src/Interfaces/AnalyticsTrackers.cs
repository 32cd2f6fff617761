/*
 * Sends screen views, events, timings and exceptions to Google Analytics through a default
 * tracker, sends campaign hits through a second tracker, and sends plain named events through
 * MetricsManager. Shared is the single lazily created instance, and its constructor sets a
 * 30-second local dispatch period. Each tracker is built on first use. Callers set UserType and
 * NetworkStatus, whose current values most hits copy into custom dimensions 1 and 2 at send time;
 * until set, both fields are null.
 */
using Android.App;
using Android.Gms.Analytics;
using Lorlatro.Common.Interfaces;
using System;
using SurgeonApp.Common.Constants;
using System.Text;
using HockeyApp.Android.Metrics;

namespace SurgeonApp.Droid.Interfaces
{
    public class AnalyticsTrackers : IAnalytics
    {
        Tracker _tracker;
        Tracker _campaignTracker;
        static AnalyticsTrackers shared;
        string userType;
        string networkStatus;
        /// <summary>
        /// Built on first use with exception reporting, automatic activity tracking, anonymized IPs
        /// and an 1800-second (30-minute) session timeout; CampaignTracker is set up identically
        /// with its own tracking id.
        /// </summary>
        private Tracker DefaultTracker
        {
            get
            {
                if (_tracker == null)
                {
                    _tracker = GoogleAnalytics.GetInstance(Android.App.Application.Context).NewTracker(Application.Context.Resources.GetString(Resource.String.ga_trackingId));
                    _tracker.EnableExceptionReporting(true);
                    _tracker.EnableAutoActivityTracking(true);
                    _tracker.SetSessionTimeout(1800);
                    _tracker.SetAnonymizeIp(true);
                }
                return _tracker;
            }
        }

        private Tracker CampaignTracker
        {
            get
            {
                if (_campaignTracker == null)
                {
                    _campaignTracker = GoogleAnalytics.GetInstance(Android.App.Application.Context).NewTracker(Application.Context.Resources.GetString(Resource.String.ga_campaign_trackingId));
                    _campaignTracker.EnableExceptionReporting(true);
                    _campaignTracker.EnableAutoActivityTracking(true);
                    _campaignTracker.SetSessionTimeout(1800);
                    _campaignTracker.SetAnonymizeIp(true);
                }
                return _campaignTracker;
            }
        }

        /// <summary>
        /// The constructor is private, so this lazily created instance is the only way to get one.
        /// </summary>
        public static AnalyticsTrackers Shared
        {
            get
            {
                if (shared == null)
                    shared = new AnalyticsTrackers();
                return shared;
            }
        }

        /// <summary>
        /// Write-only; the value is read only while building hits, as custom dimension 1, and
        /// NetworkStatus likewise as dimension 2.
        /// </summary>
        public string UserType { set => userType = value; }

        public string NetworkStatus { set => networkStatus = value; }

        AnalyticsTrackers()
        {
            GoogleAnalytics.GetInstance(Android.App.Application.Context).SetLocalDispatchPeriod(30);
        }
        /// <summary>
        /// The opt-out is set on the shared GoogleAnalytics instance, so it covers both trackers;
        /// enabling clears it.
        /// </summary>
        public void SetEnabled(bool value)
        {
            GoogleAnalytics.GetInstance(Android.App.Application.Context).AppOptOut = !value;
        }

        /// <summary>
        /// Sends queued hits now instead of waiting for the 30-second period set in the
        /// constructor.
        /// </summary>
        public void Dispatch()
        {
            GoogleAnalytics.GetInstance(Android.App.Application.Context).DispatchLocalHits();
        }

        public void Track(string eventName)
        {
            // Goes to MetricsManager only, not to Google Analytics.
            MetricsManager.TrackEvent(eventName);
        }

        public void OpenScreen(string title)
        {
            // The placeholder title for an unknown screen is dropped, so no screen view is
            // recorded.
            if (title == Strings.AnalyticsScreenUnknown)
                return;

            // The name stays set on the tracker, so later events, timings and exceptions from
            // DefaultTracker carry this screen until the next OpenScreen.
            DefaultTracker.SetScreenName(title);
            var screenViewBuilder = new global::Android.Gms.Analytics.HitBuilders.ScreenViewBuilder();
            screenViewBuilder.SetCustomDimension(1, userType);
            screenViewBuilder.SetCustomDimension(2, networkStatus);
            DefaultTracker.Send(screenViewBuilder.Build());
        }

        public void CloseScreen(string title) { }

        public void SendCampaign(string url)
        {
            var sendCampaignBuilder = new global::Android.Gms.Analytics.HitBuilders.ScreenViewBuilder();
            // Campaign parameters such as utm_source are parsed from the URL; these hits carry no
            // custom dimensions.
            sendCampaignBuilder.SetCampaignParamsFromUrl(url);
            CampaignTracker.Send(sendCampaignBuilder.Build());
        }

        public void SendEvent(string category, string action, string label)
        {
            var eventBuider = new global::Android.Gms.Analytics.HitBuilders.EventBuilder();
            eventBuider.SetCustomDimension(1, userType);
            eventBuider.SetCustomDimension(2, networkStatus);
            eventBuider.SetCategory(category);
            eventBuider.SetAction(action);
            eventBuider.SetLabel(label);
            DefaultTracker.Send(eventBuider.Build());
        }

        /// <summary>
        /// Same as the overload above, plus a numeric event value.
        /// </summary>
        public void SendEvent(string category, string action, string label, long value)
        {
            var eventBuider = new global::Android.Gms.Analytics.HitBuilders.EventBuilder();
            eventBuider.SetCustomDimension(1, userType);
            eventBuider.SetCustomDimension(2, networkStatus);
            eventBuider.SetCategory(category);
            eventBuider.SetAction(action);
            eventBuider.SetLabel(label);
            eventBuider.SetValue(value);
            DefaultTracker.Send(eventBuider.Build());
        }

        public void SendTiming(string category, string variable, double value, string label = "empty_label")
        {
            // Convert.ToInt64 rounds to nearest with ties to even, so 12.5 sends 12 and 13.5 sends
            // 14; an omitted label is sent as "empty_label".
            var timingBuilder = new global::Android.Gms.Analytics.HitBuilders.TimingBuilder(category, variable, Convert.ToInt64(value));
            timingBuilder.SetCustomDimension(1, userType);
            timingBuilder.SetCustomDimension(2, networkStatus);
            timingBuilder.SetLabel(label);
            DefaultTracker.Send(timingBuilder.Build());
        }

        public void SendException(string ExceptionMessageToTrack, bool isFatalException)
        {
            var exceptionBuilder = new global::Android.Gms.Analytics.HitBuilders.ExceptionBuilder();
            exceptionBuilder.SetDescription(ExceptionMessageToTrack);
            exceptionBuilder.SetFatal(isFatalException);
            exceptionBuilder.SetCustomDimension(1, userType);
            exceptionBuilder.SetCustomDimension(2, networkStatus);
            DefaultTracker.Send(exceptionBuilder.Build());
        }
    }
}
