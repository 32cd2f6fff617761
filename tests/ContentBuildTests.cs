/*
 * Runs the content update job on a booted device against the local content server, then reads the
 * built content back through Repository as the screens do. Each test signs in, asks for the job
 * and waits for the notification manager's completed or error status before checking settings and
 * rows. The constructor starts the server and a fresh device, and Dispose ends the app process
 * before the base class's own cleanup. The tests cover a first build, a rebuild that keeps the
 * user's filters, and a failed build that must leave the old content and no temporary database
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Services;
using Xunit;

namespace SurgeonApp.Tests
{
    /// <summary>
    /// The content build (ContentUpdateJobService) against the content server replacement, then the
    /// rows the screens read back through Repository.
    /// </summary>
    public class ContentBuildTests : TestHome
    {
        /// <summary>
        /// One host per test, since xUnit constructs the class anew for each test.
        /// </summary>
        readonly AppHost host;

        public ContentBuildTests()
        {
            ContentServerFixture.EnsureStarted();
            host = AppHost.Start();
            // The app keeps the folders the device gave it for the life of the process (AndroidDevice,
            // SQLiteClient), so the fresh device must have them as the first one had.
            foreach (var folder in new[] { "app_Databases", "files", "cache" })
                host.Device.AppDirectory(folder);
        }

        public override void Dispose()
        {
            // The app process ends first, so its connections and statics are reset before the base
            // class cleans up.
            host.Dispose();
            base.Dispose();
        }

        [Fact]
        public async Task ContentUpdateJobBuildsTheContentTheScreensRead()
        {
            await SignIn();

            // createDatabase true builds from empty; the job's last status must be the completed
            // broadcast, not the error one.
            Assert.Equal("com.Lorlatro.SurgeonApp.BROADCAST_COMPLETED", await RunContentUpdateJob(createDatabase: true));

            // The view model is built with null dependencies only to read IsContentValid, which
            // must now hold for the settings the build wrote.
            Assert.True(new StartPageViewModel(null, null).IsContentValid);
            Assert.Equal(Settings.Locale, Settings.DatabaseContentLocale);
            var quickLinks = Settings.DiscoverQuickLinkSections;
            Assert.Equal("Quick links", quickLinks.Title);
            Assert.Equal(new[] { "Technique guides", "Brochures", "Podcasts" }, quickLinks.Items.Select(i => i.Title));

            var repository = new Repository();
            var filters = await repository.GetAssetListFiltersAsync(ViewType.Browse, FilterType.AssetTypeAndLocales);
            // The order of the plist's entry for the user's group "surgeon", not the default entry's.
            Assert.Equal(new[] { "SURGEON_APP_COLLECTIONS", "VID", "SUT", "ANI", "PRE", "AUD", "PEA", "BRO" }, filters.AssetTypeFilters.Select(f => f.Id));
            Assert.Contains(filters.LocaleFilters, f => f.Id == "en" && f.On);

            var specialties = await repository.GetSpecialtiesAsync();
            Assert.Equal(new[] { "orthopedics", "neurosurgery", "cardiothoracic" }, specialties.Select(t => t.Id));
            var orthopedics = specialties[0];
            // The procedure group of the first specialty; Single fails if that id is missing or
            // repeated.
            var procedures = (await repository.GetTaxonGroupsAsync(orthopedics)).Single(g => g.Id == "procedure");
            Assert.Equal(new[] { "knee_arthroplasty", "hip_arthroplasty", "spinal_fusion" }, (await repository.GetTaxasAsync(orthopedics, procedures)).Select(t => t.Id));

            var groups = await repository.GetAssetsForTaxaAsync("knee_arthroplasty", ViewType.Browse, 10);
            // Each item is prefixed with its group id, so VID:1001 means asset 1001 in group VID,
            // and the groups must come in this order.
            Assert.Equal(new[] { "VID:1001", "PEA:1006", "SUT:1004" }, groups.SelectMany(g => g.Items.Select(a => g.Id + ":" + a.Id)));

            var asset = await repository.GetAssetByBase64IdAsync("MTAwMQ");
            Assert.Equal("Total Knee Arthroplasty: Medial Parapatellar Approach", asset.Title);
            Assert.Equal("Jane Miller MD", asset.PresenterString);
            // Only the unit is fixed; the number depends on the file size the server reports.
            Assert.EndsWith(" KB", asset.FileSizeString);
            Assert.Equal("1001", (await repository.GetAssetByIdAsync("1001")).Id);

            // The prioritized video types decide which asset types count as videos for the
            // latest-videos list.
            var videoTypes = await SurgeonApp.Common.Constants.Lists.Shared.GetPrioritizedSubsetOfVideoTypes();
            Assert.Equal(new[] { "1001", "1002", "1003", "1013", "1014", "1015", "1016", "1017", "1018", "1019" }, (await repository.GetLatestVideosAsync(10, "en", videoTypes.ToArray())).Select(a => a.Id));
            Assert.Equal(new[] { "1", "2", "3", "4", "13", "14", "15", "16" }, (await repository.GetWhatsNewAsync(10, ViewType.WhatsNew)).Select(f => f.Id));
            Assert.Equal(new[] { "2001", "2002", "2003", "2004", "2005", "2006", "2007", "2008", "2009", "2010" }, (await repository.GetCuratedCollectionsAsync(null, ViewType.AllLibrary, null, null, 10)).Select(c => c.Id));
            // Sorted before comparing, because only the membership of the collection is checked,
            // not its order.
            Assert.Equal(new[] { "1001", "1004", "1006", "1011" }, (await repository.GetCollectionAssetsAsync("2001")).Select(a => a.Id).OrderBy(id => id));
        }

        [Fact]
        public async Task RebuildCarriesTheUsersFiltersOver()
        {
            await SignIn();
            await RunContentUpdateJob(createDatabase: true);
            // Turns the VID type filter on for the Browse view; the rebuild below must keep it.
            await new Repository().SetAssetTypeFilterOnAsync(new AssetTypeFilter { Id = "VID" }, ViewType.Browse);
            // The first build's date, used to show that the second build actually ran.
            var firstBuild = Settings.ContentBuildDate;

            // createDatabase false rebuilds over the existing content instead of starting empty.
            Assert.Equal("com.Lorlatro.SurgeonApp.BROADCAST_COMPLETED", await RunContentUpdateJob(createDatabase: false));

            Assert.True(Settings.ContentBuildDate > firstBuild);
            var filters = await new Repository().GetAssetListFiltersAsync(ViewType.Browse, FilterType.AssetTypeAndLocales);
            // Only VID is on after the rebuild, so the user's choice survived and nothing else was
            // switched on.
            Assert.Equal(new[] { "VID" }, filters.AssetTypeFilters.Where(f => f.On).Select(f => f.Id));
            Assert.Equal(3, (await new Repository().GetSpecialtiesAsync()).Count);
        }

        [Fact]
        public async Task FailedBuildLeavesThePreviousContentInPlace()
        {
            await SignIn();
            await RunContentUpdateJob(createDatabase: true);
            var built = Settings.ContentBuildDate;

            // The server no longer takes the token, so every content list fails.
            Settings.AuthenticationToken = "revoked";
            // Its status is not checked; the asserts below judge the outcome.
            await RunContentUpdateJob(createDatabase: false);

            // An unchanged build date means the failed build wrote nothing to settings.
            Assert.Equal(built, Settings.ContentBuildDate);
            Assert.Equal(3, (await new Repository().GetSpecialtiesAsync()).Count);
            Assert.Equal("1001", (await new Repository().GetAssetByIdAsync("1001")).Id);
            var sqlite = CommonServiceLocator.ServiceLocator.Current.GetInstance<ISQLite>();
            // No file with the temporary database name may remain beside the databases once the
            // failed build ends.
            Assert.False(File.Exists(sqlite.GetPath() + DatabaseNames.TEMP_DATABASE_NAME));
        }

        static async Task SignIn()
        {
            var response = await ManagerBase<AccountManager>.Shared.LoginAsync("jmiller", "scalpel-2024", CancellationToken.None);
            // The error message is passed so that a failed sign-in shows why.
            Assert.False(response.HasError, response.Error?.Message);
        }

        /// <summary>
        /// Asks for the job as ContentUpdateActivity does (the device runs it at once on its UI
        /// thread), waits until it has finished and gives its last status.
        /// </summary>
        async Task<string> RunContentUpdateJob(bool createDatabase)
        {
            // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on
            // whatever thread publishes the status.
            var status = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var observer = new StatusObserver(status);
            using (ManagerBase<NotificationManager>.Shared.Observable().Subscribe(observer))
            {
                // The subject replays the last status (of an earlier build) to a new subscriber.
                observer.Armed = true;
                // The job is requested on the device's UI thread, and the job record it creates is
                // returned so that its end can be awaited.
                var job = host.Device.Run(() =>
                {
                    JobServiceManager.RunJobService<ContentUpdateJobService>(host.Device.Application, ContentUpdateJobService.TAG, new JobParameter { CreateDatabase = createDatabase });
                    // Device.Jobs is read under its lock, as the host does for the device's other
                    // lists.
                    lock (host.Device.Jobs)
                        return host.Device.Jobs.Last(j => j.Service == typeof(ContentUpdateJobService));
                });
                // Waits at most 60 seconds for a final status; WaitAsync throws a TimeoutException
                // if none arrives.
                var last = await status.Task.WaitAsync(TimeSpan.FromSeconds(60));
                // The status can arrive before the job has wound down, so Finished is polled up to
                // 200 times, 50 ms apart, which is about 10 seconds.
                for (var i = 0; i < 200 && !job.Finished; i++)
                    await Task.Delay(50);
                Assert.True(job.Finished);
                return last;
            }
        }

        /// <summary>
        /// Completes the task with the first completed or error status seen after arming; other
        /// events and statuses are ignored.
        /// </summary>
        sealed class StatusObserver : IObserver<object>
        {
            readonly TaskCompletionSource<string> status;

            public StatusObserver(TaskCompletionSource<string> status) => this.status = status;

            public bool Armed { get; set; }

            public void OnNext(object value)
            {
                // Before Armed is set, the replayed status of an earlier build is dropped; after
                // the first result, TrySetResult ignores later statuses.
                if (Armed && value is ContentBuildEventArgs args && (args.Status == "com.Lorlatro.SurgeonApp.BROADCAST_COMPLETED" || args.Status == "com.Lorlatro.SurgeonApp.BROADCAST_ERROR"))
                    status.TrySetResult(args.Status);
            }

            public void OnCompleted() { }

            /// <summary>
            /// An error in the stream fails the wait instead of leaving it to time out.
            /// </summary>
            public void OnError(Exception error) => status.TrySetException(error);
        }
    }
}
