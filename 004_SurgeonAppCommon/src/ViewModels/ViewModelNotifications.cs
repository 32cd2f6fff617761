namespace SurgeonApp.Common.ViewModels
{
    public static class ViewModelNotifications
    {
        /// <summary>
        /// Identifier for sending a notification that content was updated on a background process.
        /// The associated tile should show a badge indicating the number of updates
        /// </summary>
        public const string CONTENT_UPDATE = "CONTENT_UPDATE";

        /// <summary>
        /// Indentifier for sending a notification that an error occurred while updating content.
        /// The associated tile should show a red badge.
        /// </summary>
        public const string CONTENT_UPDATE_FAILED = "CONTENT_UPDATE_FAILED";

        /// <summary>
        /// <para>Identifier used to specify when the content update request is finsihed, i.e. allows
        /// the viewmodel to clear it's progress and badge on the tile</para>
        /// </summary>
        public const string CONTENT_UPDATE_FINSIHED = "CONTENT_UPDATE_FINSIHED";

        /// <summary>
        /// Identifier for sending a notification that asks the view to show a warning message.
        /// </summary>
        public const string DISPLAY_WARNING_MESSAGE = "DISPLAY_WARNING_MESSAGE";

        /// <summary>
        /// Identifier sent after sign-out so views can clear their user-specific state.
        /// </summary>
        public const string USER_LOGGED_OUT = "USER_LOGGED_OUT";

        /// <summary>
        /// Identifier sent when the video quality setting changes, so players can reload at the new
        /// quality.
        /// </summary>
        public const string VIDEO_QUALITY_CHANGED = "VIDEO_QUALITY_CHANGED";

    }
}
