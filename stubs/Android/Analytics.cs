// A stand-in of the Android host for running the app on a plain .NET machine: Google Play
// Services Analytics and HockeyApp for Android, replacing their Xamarin bindings. Hits are built
// as on the device and then go nowhere: analytics and crash reporting record nothing here.
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;

namespace Android.Gms.Analytics
{
    public sealed class GoogleAnalytics : Java.Lang.Object
    {
        static readonly GoogleAnalytics instance = new GoogleAnalytics();

        GoogleAnalytics()
        {
        }

        public static GoogleAnalytics GetInstance(Context context) => instance;

        public bool AppOptOut { get; set; }
        public int LocalDispatchPeriod { get; private set; }

        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);

        public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds) => LocalDispatchPeriod = dispatchPeriodInSeconds;

        public void DispatchLocalHits()
        {
        }
    }

    public sealed class Tracker : Java.Lang.Object
    {
        internal Tracker(string trackingId)
        {
            TrackingId = trackingId;
        }

        public string TrackingId { get; }
        public string ScreenName { get; private set; }

        /// <summary>
        /// This stub installs no handler, unlike the library, where enabling this makes the tracker
        /// report uncaught exceptions as exception hits.
        /// </summary>
        public void EnableExceptionReporting(bool enable)
        {
        }

        /// <summary>
        /// This stub starts no tracking, unlike the library, where enabling this sends a screen
        /// view each time an activity starts.
        /// </summary>
        public void EnableAutoActivityTracking(bool enabled)
        {
        }

        public void SetSessionTimeout(long sessionTimeout)
        {
        }

        public void SetAnonymizeIp(bool anonymize)
        {
        }

        public void SetScreenName(string screenName) => ScreenName = screenName;

        public void Send(IDictionary<string, string> parameters)
        {
        }
    }

    public static class HitBuilders
    {
        public abstract class HitBuilder<T> : Java.Lang.Object where T : HitBuilder<T>
        {
            readonly Dictionary<string, string> map = new Dictionary<string, string>();

            protected T Set(string key, string value)
            {
                if (value != null)
                    map[key] = value;
                return (T)this;
            }

            public T SetCustomDimension(int index, string dimension) => Set("&cd" + index.ToString(CultureInfo.InvariantCulture), dimension);

            public IDictionary<string, string> Build() => new Dictionary<string, string>(map);
        }

        public class ScreenViewBuilder : HitBuilder<ScreenViewBuilder>
        {
            public ScreenViewBuilder()
            {
                Set("&t", "screenview");
            }

            public ScreenViewBuilder SetCampaignParamsFromUrl(string utmParams) => Set("&cc", utmParams);
        }

        public class EventBuilder : HitBuilder<EventBuilder>
        {
            public EventBuilder()
            {
                Set("&t", "event");
            }

            public EventBuilder SetCategory(string category) => Set("&ec", category);
            public EventBuilder SetAction(string action) => Set("&ea", action);
            public EventBuilder SetLabel(string label) => Set("&el", label);
            public EventBuilder SetValue(long value) => Set("&ev", value.ToString(CultureInfo.InvariantCulture));
        }

        public class TimingBuilder : HitBuilder<TimingBuilder>
        {
            public TimingBuilder(string category, string variable, long value)
            {
                Set("&t", "timing");
                Set("&utc", category);
                Set("&utv", variable);
                Set("&utt", value.ToString(CultureInfo.InvariantCulture));
            }

            public TimingBuilder SetLabel(string label) => Set("&utl", label);
        }

        public class ExceptionBuilder : HitBuilder<ExceptionBuilder>
        {
            public ExceptionBuilder()
            {
                Set("&t", "exception");
            }

            public ExceptionBuilder SetDescription(string description) => Set("&exd", description);
            public ExceptionBuilder SetFatal(bool fatal) => Set("&exf", fatal ? "1" : "0");
        }
    }
}

namespace HockeyApp.Android
{
    public static class Tracking
    {
        public static void StartUsage(Activity activity)
        {
        }

        public static void StopUsage(Activity activity)
        {
        }
    }
}

namespace HockeyApp.Android.Metrics
{
    public static class MetricsManager
    {
        public static void TrackEvent(string eventName)
        {
        }
    }
}
