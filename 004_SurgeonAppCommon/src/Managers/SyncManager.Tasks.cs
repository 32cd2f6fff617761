/*
 * Builds the temporary and support databases for a sync, removes obsolete asset downloads, fetches
 * the settings plist and applies it to stored settings and repository filter orders.
 * CreateTempDatabases runs at the start of a sync. The plist download can run alongside the
 * database refresh, and the two plist readers only take effect once the file exists at the xml
 * location. Both the plist download and the repository share the static syncTokenSource, so they
 * are cancelled together. Most methods pass failures to HandleException and rethrow, so the
 * caller's sync decides whether to abort.
 */
using System;
using Data;
using Lorlatro.Common.Extensions;
using CommonServiceLocator;
using System.Threading;
using System.Collections.Generic;
using Lorlatro.Common.Models;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Databases;
using Microsoft.CSharp.RuntimeBinder;
using System.Threading.Tasks;

using System.Linq;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Constants;
using Lorlatro.Common.Interfaces;

namespace SurgeonApp.Common.Managers
{
    public partial class SyncManager
    {
        #region Asset Fresh Download Functions

        /// <summary>
        /// With firstTime set, the asset cache is cleared and the download and support databases
        /// are created if they are missing. The temporary sync database is always dropped and
        /// rebuilt. Cancellation is checked only after the rebuild, so a cancelled token still
        /// leaves a freshly created temp database behind.
        /// </summary>
        async Task CreateTempDatabases (CancellationToken ct, bool firstTime = false)
        {
            var downloadRepository = new DownloadRepository ();
            var supportRepository = new SupportRepository ();
            // This repository is tied to the shared syncTokenSource, so cancelling the current
            // sync also reaches it.
            var assetRepository = new SyncRepository (syncTokenSource);

            if (firstTime) {
                //in case it has an old one, get rid of it...
                await ManagerBase<AssetManager>.Shared.ClearCache ();

                //then recreate the clean up...
                if (!downloadRepository.Exists)
                    await downloadRepository.CreateDatabaseAsync (ct)
                        .ConfigureAwait (false);

                if (!supportRepository.Exists)
                    await supportRepository.CreateDatabaseAsync (ct)
                        .ConfigureAwait (false);
            }

            try {
                // Deleting first means leftovers from an earlier, interrupted sync never mix with
                // the new data.
                await assetRepository.DeleteTempDatabaseAsync (ct).ConfigureAwait (false);
                await assetRepository.CreateDatabaseAsync (ct).ConfigureAwait (false);

                ct.ThrowIfCancellationRequested ();
            } catch (Exception ex) {
                HandleException (ex);
                throw;
            }

        }

        /// <summary>
        /// Queues one bulk file deletion for the whole obsolete list, plus a separate
        /// DeleteAssetAsync task per asset. All of them are awaited together with Task.WhenAll. It
        /// returns true on success and otherwise rethrows, so PromoteDatabase's condition only ever
        /// sees true or an exception.
        /// </summary>
        async Task<bool> ProcessObsoleteAssets (CancellationToken ct, IReadOnlyAssetRepository repository)
        {
            try {
                var obsoleteAssets = await repository.GetObsoleteAssetDownloadsAsync ()
                    .ConfigureAwait (false);
                var tasks = new List<Task> ();
                // With an empty list, no bulk delete is queued and the loop adds nothing, so
                // WhenAll completes at once.
                if (obsoleteAssets.Count > 0) {
                    tasks.Add (Task.Run (async () => await ManagerBase<DownloadManager>.Shared
                                          .DeleteAssetFilesAsync (obsoleteAssets as List<IDownloadedItem>, ViewType.ObsoleteAssets, true)));
                }
                // Only the obsolete downloads are deleted, with one analytics event per asset.
                foreach (var asset in obsoleteAssets) {
                    ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategorySync, Strings.AnalyticsActionDelete, Strings.LabelForDelete(asset));
                    tasks.Add (Task.Run (async () => await ManagerBase<DownloadManager>.Shared.DeleteAssetAsync (
                            asset, ViewType.ObsoleteAssets, ct)));
                }

                // If any deletion task faults, WhenAll rethrows after every task has finished, and
                // the catch below logs the exception and rethrows it.
                await Task.WhenAll (tasks).ConfigureAwait (false);
            } catch (Exception ex) {
                HandleException (ex);
                throw;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// The URL is built on first read by joining the bucket URL and settings path from device
        /// strings. It is then cached for the life of this instance, so later changes to those
        /// strings are not picked up.
        /// </summary>
        private string urlString
        {
            get
            {
                if (_urlString == null)
                {
                    _urlString = $"{device.GetString("S3BucketUrl")}{device.GetString("S3SettingsPath")}";
                }
                return _urlString;
            }
        }
        private string _urlString;

        Task DownloadPLists(CancellationTokenSource cts)
        {
            // Failures inside DownloadAsync come back as an empty path rather than an exception.
            return DownloadAsync(urlString, Strings.SETTINGS_PLIST_FILENAME, cts.Token);
        }

        /// <summary>
        /// Cancels whatever sync currently owns syncTokenSource and installs its own source. API
        /// errors become an error response, and any other failure except cancellation becomes a
        /// generic plist error.
        /// </summary>
        async Task<AsyncResponse<bool>> DownloadPlistsAsync()
        {
            if (syncTokenSource != null)
                syncTokenSource.Cancel();

            var cts = new CancellationTokenSource();
            syncTokenSource = cts;

            var token = cts.Token;

            try
            {
                await DownloadPLists(cts).ConfigureAwait(false);
                return new AsyncResponse<bool>();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (ApiException err)
            {
                return new AsyncResponse<bool>(err);
            }
            catch (Exception)
            {
                return new AsyncResponse<bool>(new ApiException(device.GetString("ERROR"), "Error downloading plist files"));
            }
            finally
            {
                // The field is reset only if it still holds this call's source, so a newer sync
                // that replaced it keeps its token.
                if (syncTokenSource == cts)
                    syncTokenSource = null;
                cts.Dispose();
            }
        }


        /// <summary>
        /// Reads the UserTypeByUserGroup array from the downloaded plist and writes asset-type
        /// filter orders. An entry whose id is "default" is always applied, passing false as the
        /// third argument. The loop stops at the first entry whose usergroupids contain one of the
        /// user's groups. If the file is absent, nothing is changed.
        /// </summary>
        async Task UpdateAssetTypeFilterOrders(CancellationToken ct, SyncRepository _assetRepository)
        {
            try
            {
                var path = device.LocationForType("xml") + Strings.SETTINGS_PLIST_FILENAME;
                if ((await PCLStorage.FileSystem.Current.GetFileFromPathAsync(path).ConfigureAwait(false)) != null)
                {
                    PList pList = new PList();
                    pList.Load(path);
                    // This runs before any order is written, so the new orders are never followed
                    // by a removal.
                    bool result = await _assetRepository.RemoveAssetTypesFilterOrder().ConfigureAwait(false);
                    foreach (dynamic item in pList["UserTypeByUserGroup"])
                    {
                        // The default branch does not break, so a later group entry can still
                        // apply its own orders after the defaults.
                        if (item["id"].ToLower() == "default")
                        {
                            // Collections are pinned to order 1 before the per-type values from
                            // the entry are applied.
                            await _assetRepository.SetAssetTypeFilterOrderAsync("SURGEON_APP_COLLECTIONS", 1).ConfigureAwait(false);
                            foreach (dynamic obj in (item["assettypefilters"] as System.Collections.IEnumerable))
                            {
                                // Each filter entry is tried on its own, so one bad key or value
                                // is reported and the rest still apply.
                                try
                                {
                                    await _assetRepository.SetAssetTypeFilterOrderAsync(obj.Key, obj.Value, false).ConfigureAwait(false);
                                }
                                catch (Exception ex)
                                {
                                    ManagerBase<LogManager>.Shared.Report(ex);
                                }

                            }
                        }

                        // An entry matches if any of Settings.UserGroups appears in its
                        // usergroupids. For example, user groups {"A", "B"} match an entry listing
                        // ["B", "C"].
                        if (Settings.UserGroups.Where(s => item["usergroupids"].Contains(s)).Any())
                        {
                            await _assetRepository.SetAssetTypeFilterOrderAsync("SURGEON_APP_COLLECTIONS", 1).ConfigureAwait(false);
                            foreach (dynamic obj in (item["assettypefilters"] as System.Collections.IEnumerable))
                            {
                                try
                                {
                                    await _assetRepository.SetAssetTypeFilterOrderAsync(obj.Key, obj.Value).ConfigureAwait(false);
                                }
                                catch (Exception ex)
                                {
                                    ManagerBase<LogManager>.Shared.Report(ex);
                                }
                            }
                            
                            // Only the first matching group entry is applied.
                            break;
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }

        }

        /// <summary>
        /// Gets the discover quick link sections for user goups from the settings plist file.
        /// </summary>
        /// <param name="userGroupIds">User group ids.</param>
        /// <param name="ct">Ct.</param>
        async Task StoreDiscoverQuickLinkSectionsForUserGroups (IEnumerable<string> userGroupIds, CancellationToken ct)
        {
            // Only the first element of DiscoverQuickLinkSections is examined. If no user group
            // matches it, the stored section is cleared to null. If the plist file is missing, the
            // stored section is left as it was.
            try {
                var path = device.LocationForType ("xml") + Strings.SETTINGS_PLIST_FILENAME;
                if ((await PCLStorage.FileSystem.Current.GetFileFromPathAsync (path).ConfigureAwait (false)) != null) {
                    PList pList = new PList ();
                    pList.Load (path);
                    dynamic localizations = pList ["Localizations"];
                    PList quickLinkSection = pList ["DiscoverQuickLinkSections"] [0];
                    dynamic itemUserGroups = quickLinkSection ["usergroupids"];

                    //check if user group is in quicklink sections
                    var match = false;
                    foreach (var group in userGroupIds) {
                        if (itemUserGroups.Contains (group)) {
                            match = true;
                            break;
                        }
                    }

                    //if the quicklink section was found
                    if (match) {
                        //save in our settings the data to adjust UI
                        var section = new SalesResourceSection ();
                        string sectionTitleKey = quickLinkSection ["sectiontitle"];

                        //default language and title
                        section.Title = localizations [sectionTitleKey].ContainsKey (Settings.Locale) ? 
                            localizations [sectionTitleKey] [Settings.Locale]
                            : localizations [sectionTitleKey] ["en"];

                        List<object> quickLinks = quickLinkSection ["quicklinks"];
                        foreach (dynamic item in quickLinks) {
                            PList itemPList = (PList)item;
                            // The plist integer is cast straight to ResourceType, and each item's
                            // assettypes entries are cast to strings.
                            int imageType = itemPList["imagetype"];
                            List<object> assetTypes = itemPList["assettypes"];
                            string titleKey = itemPList["title"];

                            string title = localizations [titleKey].ContainsKey (Settings.Locale) ? 
                                localizations [titleKey] [Settings.Locale]
                                : localizations [titleKey] ["en"];

                            section.Items.Add (new SalesResourceSectionItem (title, (ResourceType)imageType, assetTypes.Cast<string> ().ToList ()));
                        }

                        Settings.DiscoverQuickLinkSections = section;
                    } else {
                        Settings.DiscoverQuickLinkSections = null;
                    }
                }
            } catch (Exception e) {
                HandleException (e);
                throw;
            }
        }
    }
}
