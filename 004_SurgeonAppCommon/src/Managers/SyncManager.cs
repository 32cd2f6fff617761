/*
 * Coordinates a full content sync and its promotion, plus a lighter once-a-day feature refresh,
 * recent-search trimming and file downloads. A static AsyncLock makes full syncs and feature
 * refreshes run one at a time across all instances. Two static token sources let a new request
 * cancel the one in progress before waiting for the lock. A full sync fills a temporary database,
 * and PromoteDatabase then makes it live and records locale, build date and version.
 * HandleException logs only a fixed set of exception types, and each caller decides whether to
 * rethrow or return an error response.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using ModernHttpClient;
using SQLite;
using SurgeonApp.Common.Constants;

namespace SurgeonApp.Common.Managers
{
    public partial class SyncManager : ManagerBase<SyncManager>, IAnalyticsScreen
    {
        /// <summary>
        /// A no-op handler, kept in a field so the finalizer can unsubscribe the same delegate
        /// instance.
        /// </summary>
        EventHandler userChangedEventHandler;
        readonly ILog log;

        /// <summary>
        /// Static, so the lock serializes full syncs and feature refreshes even between different
        /// SyncManager instances.
        /// </summary>
        static AsyncLock ASYNC_LOCK = new AsyncLock ();

        public string AnalyticsKey => Strings.AnalyticsCategorySync;

        public SyncManager () : this (ServiceLocator.Current.GetInstance<ILog> ())
        {
        }

        public SyncManager (ILog log)
        {
            // A missing logger fails construction with ArgumentException, not
            // ArgumentNullException.
            if (log == null)
                throw new ArgumentException ("Ilog not provided");
            this.log = log;

            userChangedEventHandler = (sender, e) => { };
            Settings.UserChanged += userChangedEventHandler;
        }

        ~SyncManager ()
        {
            Settings.UserChanged -= userChangedEventHandler;
        }

        static CancellationTokenSource syncCurrentFeatureTokenSource { get; set; }

        static CancellationTokenSource syncTokenSource { get; set; }

        /// <summary>
        /// The previous sync is cancelled before waiting on the lock so its holder can finish
        /// early. Inside the lock, the temp database is rebuilt, the database refresh and plist
        /// download run in parallel, and then filters, quick-link sections and filter orders are
        /// applied from the results. Any failure deletes the temp database and returns a
        /// DATABASE_CREATE_ERROR response instead of throwing.
        /// </summary>
        public async Task<AsyncResponse<bool>> SyncDatabasesAsync (bool firstTime = false)
        {
            syncTokenSource?.Cancel ();

            using (await ASYNC_LOCK.LockAsync ()) {
                var stopwatch = new Stopwatch ();
                stopwatch.Start ();

                syncTokenSource = new CancellationTokenSource ();
                var token = syncTokenSource.Token;
                var assetRepository = new SyncRepository (syncTokenSource);
                var tasks = new List<Task> ();

                try {
                    await CreateTempDatabases (token, firstTime).ConfigureAwait (false);

                    // Both tasks share syncTokenSource, so cancelling it stops the refresh and the
                    // plist download together.
                    tasks.Add (assetRepository.RefreshDatabaseAsync (syncTokenSource));
                    tasks.Add (DownloadPLists (syncTokenSource));

                    var task = Task.WhenAll (tasks);
                    task.LogExceptions (log);
                    await task.ConfigureAwait (false);
                    task.Wait ();

                    // When this branch is taken, faulted tasks are logged, the sync is cancelled
                    // and the temp database is removed before an error is returned.
                    if (task.Status != TaskStatus.RanToCompletion) {
                        foreach (var r in tasks) {
                            if (r.IsFaulted)
                                log.Error ($"{r.Id}: task faulted", r.Exception.InnerException);
                        }

                        stopwatch.Stop ();
                        syncTokenSource?.Cancel ();

                        await assetRepository.DeleteTempDatabaseAsync (default (CancellationToken)).ConfigureAwait (false);
                        assetRepository = null;

                        return new AsyncResponse<bool> (new ApiException (device.GetString ("ERROR"), device.GetString ("DATABASE_CREATE_ERROR")));
                    }

                    tasks.Clear ();
                    // The field is cleared once the parallel phase ends, which lets
                    // SyncCurrentFeatureAsync's in-progress check pass again. The local token
                    // keeps working for the remaining steps.
                    syncTokenSource = null;

                    // With no recorded build date or on a first sync, default filters for the
                    // current locale are inserted. Otherwise the existing filters are copied.
                    if (!Settings.ContentBuildDate.HasValue || firstTime)
                        await assetRepository.InsertDefaultLocaleFiltersAsync (Settings.Locale).ConfigureAwait (false);
                    else
                        await assetRepository.CopyFiltersAsync ().ConfigureAwait (false);

                    // This must follow the plist download above, because both readers load the
                    // saved settings file.
                    await StoreDiscoverQuickLinkSectionsForUserGroups (Settings.UserGroups, token).ConfigureAwait (false);
                    await UpdateAssetTypeFilterOrders (token, assetRepository).ConfigureAwait (false);

                    stopwatch.Stop ();
                    ManagerBase<LogManager>.Shared.SendTiming ("SyncManager", "SyncDatabasesAsync", stopwatch.Elapsed.TotalMilliseconds, "empty_label");
                } catch (Exception ex) {
                    stopwatch.Stop ();
                    HandleException (ex);

                    await assetRepository.DeleteTempDatabaseAsync (default (CancellationToken)).ConfigureAwait (false);
                    assetRepository = null;

                    return new AsyncResponse<bool> (new ApiException (device.GetString ("ERROR"), device.GetString ("DATABASE_CREATE_ERROR")));
                }

                return new AsyncResponse<bool> ();
            }
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits: obsolete assets are processed only after promotion
        /// returns true. Settings are updated only when both steps succeed. Every failure path
        /// returns an error response rather than throwing.
        /// </summary>
        public async Task<AsyncResponse<bool>> PromoteDatabase ()
        {
            var cts = new CancellationTokenSource ();
            syncTokenSource = cts;
            var token = cts.Token;
            var repository = new Repository (cts);

            try {
                if (!token.IsCancellationRequested
                    && await repository.PromoteDatabaseAsync (token, true).ConfigureAwait (false)
                    && await ProcessObsoleteAssets (token, repository).ConfigureAwait (false)) {
                    Settings.DatabaseContentLocale = Settings.Locale;
                    // Recording the build date today makes SyncCurrentFeatureAsync skip itself for
                    // the rest of the day.
                    Settings.ContentBuildDate = DateTime.Now;
                    Settings.ContentBuildVersion = Settings.ContentVersion;
                    return new AsyncResponse<bool> ();
                }

                return new AsyncResponse<bool> (new ApiException ("DATABASE_CREATE_ERROR"));
            } catch (Exception e) {
                HandleException (e);
                return new AsyncResponse<bool> (new ApiException ("DATABASE_CREATE_ERROR"));
            } finally {
                if (syncTokenSource == cts)
                    syncTokenSource = null;
                cts.Dispose ();
                repository = null;
            }
        }

        /// <summary>
        /// This runs at most once per calendar day. It is skipped while a full sync holds
        /// syncTokenSource, before any content has been built, or when content was built or
        /// features were refreshed today. For example, a build yesterday at 23:00 checked today at
        /// 08:00 compares dates only, so the refresh proceeds.
        /// </summary>
        public async Task<AsyncResponse<bool>> SyncCurrentFeatureAsync ()
        {
            if (syncTokenSource != null || !Settings.ContentBuildDate.HasValue)
                return new AsyncResponse<bool> { ResponseObject = false };

            //content was already built today
            if (Settings.ContentBuildDate?.Date >= DateTime.Now.Date)
                return new AsyncResponse<bool> { ResponseObject = false };

            //features were already updated today
            if (Settings.FeaturesUpdateDate?.Date >= DateTime.Now.Date)
                return new AsyncResponse<bool> { ResponseObject = false };

            syncCurrentFeatureTokenSource?.Cancel ();

            using (await ASYNC_LOCK.LockAsync ()) {
                var stopwatch = new Stopwatch ();
                stopwatch.Start ();

                syncCurrentFeatureTokenSource = new CancellationTokenSource ();
                var token = syncCurrentFeatureTokenSource.Token;

                try {
                    await new SyncRepository (syncTokenSource).RefreshCurrentFeatureAsync (token).ConfigureAwait (false);

                    stopwatch.Stop ();
                    ManagerBase<LogManager>.Shared.SendTiming (AnalyticsKey, "SyncCurrentFeatureAsync", stopwatch.Elapsed.TotalMilliseconds, "empty_label");

                    return new AsyncResponse<bool> ();
                } catch (Exception ex) {
                    stopwatch.Stop ();
                    HandleException (ex);

                    syncCurrentFeatureTokenSource?.Cancel ();

                    if (ex is ApiException)
                        return new AsyncResponse<bool> (ex as ApiException);

                    if (ex is WebException)
                        return new AsyncResponse<bool> (new ApiException (device.GetString ("ERROR"), device.GetString ("CONNECTION_REQUIRED_MESSAGE")));

                    return new AsyncResponse<bool> (new ApiException (device.GetString ("ERROR"), device.GetString ("DATABASE_CREATE_ERROR")));
                } finally {
                    syncCurrentFeatureTokenSource.Dispose ();
                    syncCurrentFeatureTokenSource = null;
                    // Set in finally, so even a failed attempt counts as today's update and is not
                    // retried until tomorrow.
                    Settings.FeaturesUpdateDate = DateTime.Now;
                }
            }
        }

        public async Task<AsyncResponse<bool>> ShrinkRecentSearch ()
        {
            try {
                // Errors are logged and reported as ResponseObject false rather than thrown.
                await new SupportRepository ().PurgeRecentSearch (100).ConfigureAwait (false);
                return new AsyncResponse<bool> { ResponseObject = true };
            } catch (Exception e) {
                HandleException (e);
                return new AsyncResponse<bool> { ResponseObject = false };
            }
        }

        /// <summary>
        /// Downloads the bytes, resets lists derived from the settings plist, then saves the file
        /// under the xml location and returns its path. Cancellation is checked after the download
        /// and after the save. Every failure, cancellation included, is caught and returned as an
        /// empty string.
        /// </summary>
        public async Task<string> DownloadAsync (string url, string fileName, CancellationToken ct)
        {
            try {
                var path = device.LocationForType ("xml") + fileName;
                var bytes = await new HttpClient (new NativeMessageHandler ()).GetByteArrayAsync (url).ConfigureAwait (false);

                Lists.Shared?.ResetListsDerivedFromSettingsPlist ();
                ct.ThrowIfCancellationRequested ();

                await device.SaveBytesToFileAsync (path, bytes).ConfigureAwait (false);
                ct.ThrowIfCancellationRequested ();

                return path;
            } catch (Exception ex) {
                HandleException (ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Only SQLite, cancellation, aggregate and HTTP request exceptions are logged, with caller
        /// details. Any other type, such as InvalidOperationException, passes through without being
        /// logged here, and callers still rethrow or wrap it themselves.
        /// </summary>
        public void HandleException (Exception ex, [CallerMemberName] string methodName = null, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (ex is SQLiteException
                || ex is OperationCanceledException
                || ex is AggregateException
                || ex is HttpRequestException) {
                log.Error ("", ex, methodName, sourceFilePath, sourceLineNumber);
            }
        }
    }
}
