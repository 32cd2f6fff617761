/*
 * Persists app and user state as typed key/value pairs in the platform settings store from
 * CrossSettings.Current. Each property pairs a key constant with a default that is returned when
 * the key is absent. The user object and the quick-link sections are kept as JSON text. Setting
 * User copies its country, name and id into their own keys and then loads per-user preferences,
 * which live in one JSON dictionary keyed by UserId; setters of the tracked preferences write that
 * dictionary back. Some setters raise static change events, and IsContentValid compares the stored
 * content version and locale with the current ones.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.Collections.Generic;
using Lorlatro.Common.Models;
using Newtonsoft.Json;
using CommonServiceLocator;

namespace Lorlatro.Common.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        #region Setting Constants

        /// <summary>
        /// These strings are the names actually written to the device store. Renaming one leaves
        /// values saved under the old name unreachable, and the getter falls back to its default.
        /// </summary>
        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        private const string DeveloperModeKey = "developerMode_key";
        private static readonly bool DeveloperModeDefault = false;

        private const string UserNameKey = "username_key";
        private static readonly string UserNameDefault = string.Empty;

        private const string UserIdKey = "userid_key";
        private static readonly string UserIdDefault = string.Empty;

        private const string AuthenticationTokenKey = "authenticationTokenToken_key";
        private static readonly string AuthenticationTokenDefault = string.Empty;

        private const string JwtTokenKey = "jwtToken_key";
        private static readonly string JwtTokenDefault = string.Empty;

        private const string JwtTokenExpirationKey = "jwtTokenExpiration_key";
        private static readonly DateTime? JwtTokenExpirationDefault = null;

        private const string TokenExpirationKey = "tokenExpiration_key";
        private static readonly DateTime? TokenExpirationDefault = null;

        private const string VideoQualityKey = "videoQuality_key";
        private static readonly string VideoQualityDefault = "h264-baseline-270-high";

        private const string ContentBuildDateKey = "contentBuildDate_key";
        private static readonly DateTime? ContentBuildDateDefault = null;

        private const string ContentBuildVersionKey = "contentBuildVersion_key";
        private static readonly string ContentBuildVersionDefault = "Unknown";

        private const string ConsentFormUrlKey = "consentFormUrl_key";
        private static readonly string ConsentFormUrlDefault = "";

        private const string UserKey = "User_key";
        private static readonly string UserDefault = string.Empty;

        private const string UserPreferencesListKey = "UserPreferences_key";
        /// <summary>
        /// A null default stands for "no JSON stored"; readers test with string.IsNullOrEmpty
        /// before deserializing.
        /// </summary>
        private static readonly string UserPreferencesListDefault = null;

        private const string DiscoverQuickLinkSectionsKey = "DiscoverQuickLinkSections_key";
        private static readonly string DiscoverQuickLinkSectionsDefault = null;

        private const string LastUserSyncKey = "lastUserSync_key";
        private static readonly DateTime? LastUserSyncDefault = null;

        private const string CountryKey = "Country";
        private static readonly string CountryDefault = "US";

        private const string LocaleKey = "Locale_key";
        private static readonly string LocaleDefault = "en";

        /// <summary>
        /// This key has no default of its own. DatabaseContentLocale falls back to LocaleDefault,
        /// so with neither key stored both locales read "en" and LocaleChanged returns false.
        /// </summary>
        private const string ContentLocaleKey = "Content_Locale_key";

        private const string AcceptedTermsKey = "AcceptedTerms_key";
        private static readonly bool AcceptedTermsDefault = false;

        private const string AllowTrackingKey = "PrivacyOptedOut_key";
        private static readonly bool AllowTrackingDefault = true;

        private const string FeaturesUpdateDateKey = "featuresUpdateDate_key";
        private static readonly DateTime? FeaturesUpdateDateDefault = null;

        #endregion
        /// <summary>
        /// Fetched from CrossSettings.Current on every access, so all members read and write the
        /// same shared store.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }
        public static string GeneralSettings
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault); }
            set { AppSettings.AddOrUpdateValue(SettingsKey, value); }
        }

        #region Events
        public static event EventHandler ContentBuildDateChanged;
        /// <summary>
        /// The class is static, so handlers always receive a null sender.
        /// </summary>
        static void OnContentBuildDateChanged(EventArgs e)
        {
            if (ContentBuildDateChanged != null)
                ContentBuildDateChanged(null, e);
        }
        public static event EventHandler FeaturesUpdateDateChanged;
        static void OnFeaturesUpdateDateChanged(EventArgs e)
        {
            if (FeaturesUpdateDateChanged != null)
                FeaturesUpdateDateChanged(null, e);
        }
        public static event EventHandler VideoQualityChanged;
        static void OnVideoQualityChanged(EventArgs e)
        {
            if (VideoQualityChanged != null)
                VideoQualityChanged(null, e);
        }
        public static event EventHandler UserChanged;
        static void OnUserChanged(EventArgs e)
        {
            if (UserChanged != null)
                UserChanged(null, e);
        }

        #endregion

        /// <summary>
        /// Removes the user-related keys so their getters fall back to defaults, and no change
        /// event fires. The per-user preference dictionary, LastUserSync and GeneralSettings are
        /// kept. Afterwards ContentBuildVersion reads "Unknown", which differs from ContentVersion,
        /// so IsContentValid returns false until a build version is stored again.
        /// </summary>
        public static void ClearUserSettings()
        {
            AppSettings.Remove(AcceptedTermsKey);
            AppSettings.Remove(AllowTrackingKey);
            AppSettings.Remove(AuthenticationTokenKey);
            AppSettings.Remove(ContentBuildDateKey);
            AppSettings.Remove(ContentBuildVersionKey);
            AppSettings.Remove(CountryKey);
            AppSettings.Remove(ContentLocaleKey);
            AppSettings.Remove(DiscoverQuickLinkSectionsKey);
            AppSettings.Remove(FeaturesUpdateDateKey);
            AppSettings.Remove(JwtTokenKey);
            AppSettings.Remove(JwtTokenExpirationKey);
            AppSettings.Remove(LocaleKey);
            AppSettings.Remove(TokenExpirationKey);
            AppSettings.Remove(VideoQualityKey);
            AppSettings.Remove(UserKey);
            AppSettings.Remove(UserIdKey);
            AppSettings.Remove(UserNameKey);
            AppSettings.Remove(DeveloperModeKey);
            AppSettings.Remove(ConsentFormUrlKey); 
        }

        /// <summary>
        /// Mostly for hang onto values that don't have comon settings 
        /// Remember using a key is still required, but no need to initialize
        /// Example:  Just pass anything to return the value, no need to initialize in settings class
        /// var color = Settings.CustomSetting("customSetting",Color.Blue); 
        /// </summary>
        public static T CustomSetting<T>(string name, T value)
        {
            // Returns the value stored under name, or the passed value when nothing is stored;
            // nothing is written.
            return AppSettings.GetValueOrDefault(name, value);
        }
        /// <summary>
        /// Writes value under name with no change event and no preference sync. Read it back with
        /// CustomSetting using the same key and type.
        /// </summary>
        public static void CustomSettings<T>(string name, T value)
        {
            AppSettings.AddOrUpdateValue(name, value);
        }
        /// <summary>
        /// Start of applications needs
        /// </summary>
        public static bool DeveloperMode
        {
            get
            {
                return AppSettings.GetValueOrDefault(DeveloperModeKey, DeveloperModeDefault);
            }
            set
            {
                // SaveUserPreferences snapshots only VideoQuality, AcceptedTerms and AllowTraking
                // for the current UserId, so this flag itself is not kept per user.
                AppSettings.AddOrUpdateValue(DeveloperModeKey, value);
                SaveUserPreferences();
            }
        }
        public static string UserName
        {
            get
            {
                return AppSettings.GetValueOrDefault(UserNameKey, UserNameDefault);
            }
            // Only the User setter writes this key, as it does UserId and Country, so the three
            // change together with the stored user JSON.
            private set
            {
                AppSettings.AddOrUpdateValue(UserNameKey, value);
            }
        }
        public static string UserId
        {
            get
            {
                return AppSettings.GetValueOrDefault(UserIdKey, UserIdDefault);
            }
            private set
            {
                AppSettings.AddOrUpdateValue(UserIdKey, value);
            }
        }
        public static string Country
        {
            get
            {
                return AppSettings.GetValueOrDefault(CountryKey, CountryDefault);
            }
            private set
            {
                AppSettings.AddOrUpdateValue(CountryKey, value);
            }
        }
        public static string Locale
        {
            get
            {
                return AppSettings.GetValueOrDefault(LocaleKey, LocaleDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LocaleKey, value);
            }
        }
        public static string DatabaseContentLocale
        {
            get
            {
                // Holds the locale the stored content was built for; LocaleChanged compares it
                // with Locale.
                return AppSettings.GetValueOrDefault(ContentLocaleKey, LocaleDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ContentLocaleKey, value);
            }
        }
        public static string AuthenticationToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(AuthenticationTokenKey, AuthenticationTokenDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(AuthenticationTokenKey, value);
            }
        }
        public static string JwtToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(JwtTokenKey, JwtTokenDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(JwtTokenKey, value);
            }
        }
        public static DateTime? JwtTokenExpiration
        {
            get
            {
                return AppSettings.GetValueOrDefault(JwtTokenExpirationKey, JwtTokenExpirationDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(JwtTokenExpirationKey, value);
            }
        }

        public static User User
        {
            get
            {
                // The user is stored as JSON text. With no user stored, the empty default string
                // is passed straight to the deserializer.
                var usersJson = AppSettings.GetValueOrDefault(UserKey, UserDefault);
                return JsonConvert.DeserializeObject<User>(usersJson);
            }
            set
            {

                // Null removes only the JSON. UserName, UserId and Country keep their last values,
                // and UserChanged is not raised.
                if (value == null)
                {
                    AppSettings.Remove(UserKey);
                    return;
                }
                var usersJson = AppSettings.GetValueOrDefault(UserKey, UserDefault);
                // When the same user is already stored, as judged by User.IsEquals, only the sync
                // time is refreshed. Preferences are not reloaded and no event fires.
                if (!string.IsNullOrEmpty(usersJson) && JsonConvert.DeserializeObject<User>(usersJson).IsEquals(value))
                {
                    //keep track of last sync
                    LastUserSync = DateTime.Now;
                    return;
                }

                // UserId must be written before LoadUserPreferences, because the preference
                // dictionary is looked up by UserId.
                Country = value.country;
                UserName = value.username;
                UserId = value.id;
                var serializedUserJson = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(UserKey, serializedUserJson);
                // Preferences are loaded before UserChanged fires, so handlers already see the new
                // user's VideoQuality, AcceptedTerms and AllowTraking. Assigning VideoQuality
                // during the load also raises VideoQualityChanged.
                LoadUserPreferences();
                OnUserChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Calculated properties
        /// For sales resource qa's, we want the usergroup, but all we return from user is a csv of usergroups.
        /// </summary>
        public static IEnumerable<string> UserGroups
        {
            get
            {
                // Deserializes the stored user JSON afresh on each read and returns its usergroups
                // member.
                var usersJson = AppSettings.GetValueOrDefault(UserKey, UserDefault);
                var data = JsonConvert.DeserializeObject<User>(usersJson);
                return data.usergroups;
            }
        }

        public static SalesResourceSection DiscoverQuickLinkSections
        {
            get
            {
                var sectionData = AppSettings.GetValueOrDefault(DiscoverQuickLinkSectionsKey, DiscoverQuickLinkSectionsDefault);
                // Missing or empty JSON yields null instead of a deserialized section.
                if (string.IsNullOrEmpty(sectionData))
                    return null;
                else
                    return JsonConvert.DeserializeObject<SalesResourceSection>(sectionData);
            }
            set
            {
                // Null deletes the key, so the getter then returns null.
                if (value == null)
                {
                    AppSettings.Remove(DiscoverQuickLinkSectionsKey);
                    return;
                }
                var serializedSection = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(DiscoverQuickLinkSectionsKey, serializedSection);
            }
        }

        /// <summary>
        /// Hook in property so we can tell our users what we pulled final from server
        /// </summary>
        public static DateTime? LastUserSync
        {
            get
            {
                return AppSettings.GetValueOrDefault(LastUserSyncKey, LastUserSyncDefault);
            }
            set
            {
                // The User setter writes this when an identical user is set again; nothing here
                // compares or checks the time.
                AppSettings.AddOrUpdateValue(LastUserSyncKey, value);
            }
        }

        public static DateTime? TokenExpiration
        {
            get
            {
                return AppSettings.GetValueOrDefault(TokenExpirationKey, TokenExpirationDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(TokenExpirationKey, value);
            }
        }

        public static DateTime? ContentBuildDate
        {
            get
            {
                var date = AppSettings.GetValueOrDefault(ContentBuildDateKey, ContentBuildDateDefault);
                if (date.HasValue)
                {
                    date = date.Value.ToLocalTime(); //stored in utc, so convert to local when getting
                }
                return date;
            }
            set
            {
                // Null removes the key without raising ContentBuildDateChanged. Any other value is
                // stored as given and raises the event, even when it equals the stored date.
                if (value == null)
                {
                    AppSettings.Remove(ContentBuildDateKey);
                    return;
                }
                AppSettings.AddOrUpdateValue(ContentBuildDateKey, value);
                OnContentBuildDateChanged(EventArgs.Empty);
            }
        }

        public static string ContentBuildVersion
        {
            get
            {
                return AppSettings.GetValueOrDefault(ContentBuildVersionKey, ContentBuildVersionDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ContentBuildVersionKey, value);
            }
        }

        public static DateTime? FeaturesUpdateDate
        {
            get
            {
                var date = AppSettings.GetValueOrDefault(FeaturesUpdateDateKey, FeaturesUpdateDateDefault);
                if (date.HasValue)
                {
                    date = date.Value.ToLocalTime(); //stored in utc, so convert to local when getting
                }
                return date;
            }
            set
            {
                // As with ContentBuildDate, clearing is silent, while every non-null assignment
                // raises FeaturesUpdateDateChanged.
                if (value == null)
                {
                    AppSettings.Remove(FeaturesUpdateDateKey);
                    return;
                }
                AppSettings.AddOrUpdateValue(FeaturesUpdateDateKey, value);
                OnFeaturesUpdateDateChanged(EventArgs.Empty);
            }
        }
        public static string VideoQuality
        {
            get
            {
                return AppSettings.GetValueOrDefault(VideoQualityKey, VideoQualityDefault);
            }
            set
            {
                // The value is stored before SaveUserPreferences because the snapshot reads
                // VideoQuality back from the store. The event fires last, after the preference
                // dictionary is updated.
                AppSettings.AddOrUpdateValue(VideoQualityKey, value);
                SaveUserPreferences();
                OnVideoQualityChanged(EventArgs.Empty);
            }
        }
        public static bool AcceptedTerms
        {
            get { return AppSettings.GetValueOrDefault(AcceptedTermsKey, AcceptedTermsDefault); }
            set
            {
                AppSettings.AddOrUpdateValue(AcceptedTermsKey, value);
                SaveUserPreferences();
            }
        }
        public static string ConsentFormUrl
        {
            get { return AppSettings.GetValueOrDefault(ConsentFormUrlKey, ConsentFormUrlDefault); }
            set
            {
                AppSettings.AddOrUpdateValue(ConsentFormUrlKey, value);
                // ConsentFormUrl is not part of the UserPreferences snapshot, so this save only
                // rewrites the current values of the other three preferences.
                SaveUserPreferences();
            }
        }

        public static bool AllowTraking
        {
            // Defaults to true when nothing is stored under AllowTrackingKey.
            get { return AppSettings.GetValueOrDefault(AllowTrackingKey, AllowTrackingDefault); }
            set
            {
                AppSettings.AddOrUpdateValue(AllowTrackingKey, value);
                SaveUserPreferences();
            }
        }


        /// <summary>
        /// The content version this app expects; a stored ContentBuildVersion that differs marks
        /// the content invalid.
        /// </summary>
        public static string ContentVersion => "2.6";

        /// <summary>
        /// Content is valid only if both checks pass. For example, ContentBuildVersion "2.6" with
        /// Locale "fr" and DatabaseContentLocale "en" makes LocaleChanged true, so the result is
        /// false.
        /// </summary>
        public static bool IsContentValid()
        {
            return !ContentVersionChanged() && !LocaleChanged();
        }

        public static bool LocaleChanged()
        {
            return Locale != DatabaseContentLocale;
        }

        public static bool ContentVersionChanged()
        {
            return ContentVersion != ContentBuildVersion;
        }


       /// <summary>
       /// Each assignment below goes through a public setter that calls SaveUserPreferences, so the
       /// dictionary is rewritten three times. The values were read once before the first write, so
       /// the user's entry ends up equal to them.
       /// </summary>
       private static void LoadUserPreferences()
        {
            var userPreferences = Settings.GetUserPreferences();
            Settings.VideoQuality = userPreferences.VideoQuality;
            Settings.AcceptedTerms = userPreferences.AcceptedTerms;
            Settings.AllowTraking = userPreferences.AllowTracking;
        }
        private static void SaveUserPreferences()
        {
            // Upserts the current UserId's entry with the values now in the store. The whole
            // dictionary is deserialized, changed and written back as JSON.
            var userPreferencesListJson = AppSettings.GetValueOrDefault(UserPreferencesListKey, UserPreferencesListDefault);
            var userPreferences = new UserPreferences
            {
                VideoQuality = VideoQuality,
                AcceptedTerms = AcceptedTerms,
                AllowTracking = AllowTraking
            };
            // When no dictionary is stored yet, a new one holding only this user is created.
            if (!string.IsNullOrEmpty(userPreferencesListJson))
            {
                var dictionary = JsonConvert.DeserializeObject<Dictionary<string, UserPreferences>>(userPreferencesListJson);
                if (dictionary.ContainsKey(UserId))
                {
                    dictionary[UserId] = userPreferences;
                }
                else
                {
                    dictionary.Add(UserId, userPreferences);
                }
                AppSettings.AddOrUpdateValue(UserPreferencesListKey, JsonConvert.SerializeObject(dictionary));
            }
            else
            {
                var dictionary = new Dictionary<string, UserPreferences>();
                dictionary.Add(UserId, userPreferences);
                AppSettings.AddOrUpdateValue(UserPreferencesListKey, JsonConvert.SerializeObject(dictionary));
            }
        }

        private static UserPreferences GetUserPreferences()
        {
            // Returns the current user's stored preferences. A user with no entry takes on
            // whatever VideoQuality, AcceptedTerms and AllowTraking are stored now; those values
            // are saved as that user's entry and returned.
            var userPreferencesListJson = AppSettings.GetValueOrDefault(UserPreferencesListKey, UserPreferencesListDefault);
            var userPreferences = new UserPreferences
            {
                VideoQuality = VideoQuality,
                AcceptedTerms = AcceptedTerms,
                AllowTracking = AllowTraking
            };
            if (!string.IsNullOrEmpty(userPreferencesListJson))
            {
                var dictionary = JsonConvert.DeserializeObject<Dictionary<string, UserPreferences>>(userPreferencesListJson);
                if (dictionary.ContainsKey(UserId))
                {
                    userPreferences = dictionary[UserId];
                }
                else
                {
                    dictionary.Add(UserId, userPreferences);
                    AppSettings.AddOrUpdateValue(UserPreferencesListKey, JsonConvert.SerializeObject(dictionary));                    
                }
            }
            else
            {
                var dictionary = new Dictionary<string, UserPreferences>();
                dictionary.Add(UserId, userPreferences);
                AppSettings.AddOrUpdateValue(UserPreferencesListKey, JsonConvert.SerializeObject(dictionary));
            }
            return userPreferences;
        }
    }
}
