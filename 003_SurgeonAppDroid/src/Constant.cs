using System.Linq;
using Android.App;
using Android.Content;

namespace SurgeonApp.Droid
{
    /// <summary>
    /// Argument keys the fragments pass in their bundles, and the helpers the screens share.
    /// </summary>
    public static class Constant
    {
        public const string ARG_VIEW_TYPE = "com.Lorlatro.SurgeonApp.ARG_VIEW_TYPE";
        public const string ARG_TAXA = "com.Lorlatro.SurgeonApp.ARG_TAXA";
        public const string ARG_FILTER_TYPE = "com.Lorlatro.SurgeonApp.ARG_FILTER_TYPE";
        public const string ARG_VIEW_MODEL = "com.Lorlatro.SurgeonApp.ARG_VIEW_MODEL";
        public const string ARG_ASSET_GROUP = "com.Lorlatro.SurgeonApp.ARG_ASSET_GROUP";
        public const string ARG_TAXON_GROUP = "com.Lorlatro.SurgeonApp.ARG_TAXON_GROUP";
        public const string ARG_TITLE = "com.Lorlatro.SurgeonApp.ARG_TITLE";
        public const string ARG_SEARCH_TERM = "com.Lorlatro.SurgeonApp.ARG_SEARCH_TERM";
        public const string ARG_HIDE_COLLECTIONS = "com.Lorlatro.SurgeonApp.ARG_HIDE_COLLECTIONS";
        public const string EXTRA_ASSET_POSITION = "com.Lorlatro.SurgeonApp.EXTRA_ASSET_POSITION";

        /// <summary>
        /// The placeholder drawable for a file type, as Images uses while a thumbnail loads.
        /// </summary>
        public static int DefaultThumbnail(string fileType)
        {
            switch (fileType)
            {
                case "vid":
                    return Resource.Drawable.assetDefaultVideo;
                case "aud":
                    return Resource.Drawable.assetDefaultAudio;
                case "collection":
                    return Resource.Drawable.assetDefaultCollection;
                default:
                    return Resource.Drawable.assetDefaultPdf;
            }
        }

        /// <summary>
        /// True while one of the app's screens is in the foreground.
        /// </summary>
        public static bool IsAppInForeground(Context context)
        {
            var activityManager = (ActivityManager)context.GetSystemService(Context.ActivityService);
            return activityManager.RunningAppProcesses?.Any(p => p.ProcessName == context.PackageName
                && p.Importance == Importance.Foreground) ?? false;
        }

        /// <summary>
        /// Shows a notification that opens the given intent, or nothing, when tapped.
        /// </summary>
        public static void DisplayNotification(Context context, string title, string text, Intent intent)
        {
            var builder = new Notification.Builder(context)
                .SetSmallIcon(Resource.Drawable.ic_notification)
                .SetTicker(text)
                .SetContentTitle(title)
                .SetContentText(text)
                .SetStyle(new Notification.BigTextStyle().BigText(text))
                .SetAutoCancel(true);
            if (intent != null)
                builder.SetContentIntent(PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.UpdateCurrent));

            var manager = (Android.App.NotificationManager)context.GetSystemService(Context.NotificationService);
            manager.Notify(0, builder.Build());
        }
    }

    /// <summary>
    /// Intent extras the main screen sends and reads; the values are the keys the receiving
    /// screens read.
    /// </summary>
    public static class ExtraKeys
    {
        public const string DISPLAY_TEXT = "com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT";
        public const string DISPLAY_TEXT_AS_OK_MESSAGE = "com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT_AS_OK_MESSAGE";
        public const string FINISH_APPLICATION = "com.Lorlatro.SurgeonApp.EXTRA_FINISH_APPLICATION";
        public const string IS_MANUAL_CONTENT_UPDATE = "com.Lorlatro.SurgeonApp.EXTRA_IS_MANUAL_CONTENT_UPDATE";
    }

    /// <summary>
    /// Names of the screens a detail screen is opened from.
    /// </summary>
    public static class ExtraFromString
    {
        public const string Main = "Main";
    }

    public enum ViewHolderViewType
    {
        AssetListCell,
        AssetListVideoView
    }

    /// <summary>
    /// Item view types added by the search list on top of the asset list's own.
    /// </summary>
    public enum LIST_ITEM_VIEW_TYPE
    {
        VIEW_MORE = 100
    }

    public enum FilterViewingState
    {
        Specialty,
        Taxa
    }

    /// <summary>
    /// Kinds of entries in the search suggestions; a search read from the database is Recent.
    /// </summary>
    public static class SearchType
    {
        public const int Recent = 0;
    }
}
