/*
 * Supplies localized option lists for sorting, asset actions and video quality, plus string lists
 * read from a settings plist and the discover quick-link sections. Localized text comes from an
 * IDevice that is resolved through the service locator on first use and then kept in a static
 * field. Each plist-backed list is built once into a static field and reused on later calls.
 * ResetListsDerivedFromSettingsPlist clears the video-type cache so that the next call rereads the
 * file. Instances are reached through Shared.
 */
namespace SurgeonApp.Common.Constants
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using global::Data;

    using global::Lorlatro.Common.Helpers;
    using global::Lorlatro.Common.Interfaces;
    using global::Lorlatro.Common.Models;

    using Models;

    using PCLStorage;

    public class Lists
    {
        private static Lists lists;
        private static IDevice localizable;
        private static List<string> prioritizedSubsetOfVideoTypes;
        private static List<string> searchServiceUserGroupInclusion;
        /// <summary>
        /// Set when the type is initialized, which already resolves IDevice through the locator, so
        /// the locator must be configured before Lists is first touched. Its Id matches the last
        /// entry of VideoQualities.
        /// </summary>
        public static VideoQuality DEFAULTVIDEOQUALITY = new VideoQuality { Id = "h264-baseline-270-high", Name = Localizable.GetString("LOW") };

        public static Lists Shared
        {
            // Creates the single instance on first access and returns that same instance
            // afterwards.
            get { return lists ?? (lists = new Lists()); }
        }

        private Lists()
        {
        }

        private static IDevice Localizable {
            get {
                // The lookup runs only while the field is null; later calls reuse the resolved
                // service.
                if (localizable == null)
                {
                    localizable =
                        global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IDevice>();
                }
                return localizable;
            }
        }

        /// <summary>
        /// Each call builds a new list, so a caller can change its copy without affecting other
        /// callers.
        /// </summary>
        public static List<string> Sort()
        {
            return new List<string>
            {
                Localizable.GetString("TITLE_ASCENDING"),
                Localizable.GetString("TITLE_DESCENDING"),
                Localizable.GetString("DATE_ASCENDING"),
                Localizable.GetString("DATE_DESCENDING"),
                Localizable.GetString("FILE_SIZE_ASCENDING"),
                Localizable.GetString("FILE_SIZE_DESCENDING"),
            };
        }

        public static List<string> AssetShareOptions()
        {
            return new List<string>
            {
                Localizable.GetString("ADD_TO_FAVORITES"),
                Localizable.GetString("DOWNLOAD"),
                Localizable.GetString("SHARE"),
            };
        }

        /// <summary>
        /// Entries run from highest to lowest quality.
        /// </summary>
        public static List<VideoQuality> VideoQualities()
        {
            return new List<VideoQuality>
            {
                new VideoQuality { Id = "h264-high-720", Name = Localizable.GetString("HIGH_DEF_FOR_APPLE_TV") },
                new VideoQuality { Id = "h264-high-540", Name = Localizable.GetString("HIGH") },
                new VideoQuality { Id = "h264-baseline-360-low", Name = Localizable.GetString("MEDIUM") },
                new VideoQuality { Id = "h264-baseline-270-high", Name = Localizable.GetString("LOW") },
            };
        }

        public async Task<List<string>> GetPrioritizedSubsetOfVideoTypes()
        {
            // Null means not yet loaded. An empty list means it was loaded but nothing was found,
            // and it stays cached until reset.
            if (prioritizedSubsetOfVideoTypes == null)
            {
                // Assigned before the file check, so a missing plist leaves an empty list cached
                // rather than retrying on each call.
                prioritizedSubsetOfVideoTypes = new List<string>();
                // The file path is the device's location for the "xml" type followed by the
                // settings file name.
                var path = Localizable.LocationForType("xml") + Strings.SETTINGS_PLIST_FILENAME;
                if (await FileSystem.Current.GetFileFromPathAsync(path).ConfigureAwait(false) != null)
                {
                    var plist = new PList();
                    plist.Load(path);
                    // Each entry of the plist value is cast to string as it is read.
                    foreach (string @var in plist["PrioritizedSubsetOfVideoTypes"])
                    {
                        prioritizedSubsetOfVideoTypes.Add(@var);
                    }
                }
            }
            return prioritizedSubsetOfVideoTypes;
        }
        public async Task<List<string>> SearchServiceUserGroupInclusion()
        {
            if (searchServiceUserGroupInclusion == null)
            {
                searchServiceUserGroupInclusion = new List<string>();
                var path = Localizable.LocationForType("xml") + Strings.SETTINGS_PLIST_FILENAME;
                if (await FileSystem.Current.GetFileFromPathAsync(path).ConfigureAwait(false) != null)
                {
                    var plist = new PList();
                    plist.Load(path);
                    List<string> exclusions;
                    // If the key lookup throws, the empty list that is already stored is returned
                    // and stays cached, so the file is not read again.
                    try
                    {
                        exclusions = plist["SearchServiceUserGroupInclusion"];
                    }
                    catch (Exception)
                    {
                        return searchServiceUserGroupInclusion;
                    }

                    foreach (string @var in exclusions)
                    {
                        searchServiceUserGroupInclusion.Add(@var);
                    }
                }
            }
            return searchServiceUserGroupInclusion;
        }

        public async Task<AsyncResponse<IEnumerable<SalesResourceSectionItem>>> GetDiscoverQuickLinkSectionsForUserGoups(IEnumerable<string> userGroupIds)
        {
            try
            {
                // Any exception from reading the settings items is turned into an error response
                // instead of being thrown to the caller.
                return new AsyncResponse<IEnumerable<SalesResourceSectionItem>>
                {
                    ResponseObject = Settings.DiscoverQuickLinkSections.Items
                };
            }
            catch
            {
                return
                    new AsyncResponse<IEnumerable<SalesResourceSectionItem>>(new ApiException(localizable.GetString("ERROR"), localizable.GetString("ERROR")));

            }
           
        }

        public void ResetListsDerivedFromSettingsPlist()
        {
            // Only the video-type cache is cleared, and the next GetPrioritizedSubsetOfVideoTypes
            // call rereads the plist.
            prioritizedSubsetOfVideoTypes = null;
        }
    }
}
