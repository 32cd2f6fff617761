/*
 * End-to-end tests of the signed-in app, driven through the screens as a user would. The class
 * fixture SignedInApp makes one HOME folder, starts the content server, boots the app and signs in
 * once, so the content is built once for the class. Before each test, BrowseJobTests points HOME
 * back at that folder and restarts the app's process on the same data, so each test begins on the
 * main screen with no leftover activities or view models. Tests act through the Driver and read
 * results from views, the repository and the download manager. SlowFile serves a file over local
 * HTTP in steps: SetStreamUrl points an asset at it and restores the asset afterwards.
 * SignedOutLinkTests boots its own app with nobody signed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Host;
using Android.Widget;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Activities;
using SurgeonApp.Droid.Services;
using Xunit;

namespace SurgeonApp.Tests
{
    /// <summary>
    /// The user signed in on the welcome screen and the first content build ran from the content
    /// server replacement, once for the tests of a class. The settings file lives in its own HOME.
    /// </summary>
    public sealed class SignedInApp : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form (32 hex digits, no hyphens) gives each fixture instance its own
        /// folder, and with it its own settings file.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "surgeonapp-tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The order matters. HOME is set before the app boots so the settings file goes into this
        /// folder, and the content server runs before sign-in because accepting the terms builds
        /// the content from it.
        /// </summary>
        public SignedInApp()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            ContentServerFixture.EnsureStarted();
            App = AppHost.Start();
            App.Launch();
            // Checking the activity here makes the fixture fail at once if sign-in did not reach
            // the main screen, instead of letting each test fail on the welcome screen.
            SignIn(App.Driver);
            Assert.Equal("MainActivity", App.Driver.ActivityName);
        }

        public AppHost App { get; }

        /// <summary>From the welcome screen: sign in as jmiller and accept the terms, which runs the content build.</summary>
        public static void SignIn(Driver driver)
        {
            // The first tap leaves the welcome screen for the sign-in form, and the second tap
            // submits the credentials. The dialog's "ok" accepts the terms.
            driver.Tap("signIn");
            driver.Type("txtEmail", "jmiller");
            driver.Type("txtPassword", "scalpel-2024");
            driver.Tap("signIn");
            driver.Dialog("ok");
        }

        /// <summary>
        /// The app's process is ended before Home is deleted. An IOException, for example from a
        /// file that is still open, leaves the folder behind and does not fail the class.
        /// </summary>
        public void Dispose()
        {
            App.Dispose();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The jobs of the signed-in app (shared/notes/jobs.md jobs 8-16, 22 and B3), each from a fresh
    /// launch of the app on the content built once for the class.
    /// </summary>
    public class BrowseJobTests : IClassFixture<SignedInApp>
    {
        /// <summary>
        /// The AppHost belongs to the fixture, so every test of the class shares it. Its Device and
        /// Driver are replaced on each restart.
        /// </summary>
        readonly AppHost app;

        /// <summary>
        /// xUnit builds a new instance of this class for each test, so this runs before every Fact.
        /// HOME is set again because another class's fixture or a TestHome test may have changed it
        /// in this process. The restart drops the activities and statics that the previous test
        /// left.
        /// </summary>
        public BrowseJobTests(SignedInApp signedIn)
        {
            Environment.SetEnvironmentVariable("HOME", signedIn.Home);
            app = signedIn.App;
            Restart();
            Assert.Equal("MainActivity", driver.ActivityName);
        }

        /// <summary>
        /// This is a property, not a cached field, because AppHost.Restart boots a new Device and
        /// Driver and a stored Driver would point at the ended process.
        /// </summary>
        Driver driver => app.Driver;

        /// <summary>The server's mitral valve repair series (assets 1013-1022: videos, patient animations and technique guides), newest first.</summary>
        static readonly string[] Series = { "Mitral Valve Repair 1 - Positioning and Access", "Mitral Valve Repair 2 - Bypass and Cardioplegia",
            "Mitral Valve Repair 3 - Atrial Exposure", "Mitral Valve Repair 4 - Valve Analysis", "Mitral Valve Repair 5 - Leaflet Resection",
            "Mitral Valve Repair 6 - Artificial Chordae", "Mitral Valve Repair 7 - Ring Sizing", "Mitral Valve Repair 8 - Ring Implantation",
            "Mitral Valve Repair 9 - Saline Test", "Mitral Valve Repair 10 - Closure and Weaning" };

        /// <summary>The server's curated collections, heaviest first.</summary>
        static readonly string[] Collections = { "Knee Arthroplasty Essentials", "Spine Surgery Update", "Valve Repair: Preparation", "Valve Repair: Exposure",
            "Valve Repair: Valve Analysis", "Valve Repair: Leaflet Techniques", "Valve Repair: Annuloplasty", "Valve Repair: Testing",
            "Valve Repair: Closure", "Valve Repair: Patient Material", "Valve Repair: Complete Series" };

        [Fact]
        public void DrawerOpensEachScreenAndItsHeaderShowsTheUsersEmail()
        {
            driver.Menu("home");
            // The home button opens the navigation drawer, whose header shows the signed-in user's
            // email.
            Assert.Equal("jane.miller@example.com", Text("header_text"));

            driver.Menu("nav_browse_specialties");
            Assert.Equal("Browse", Title);
            driver.Menu("nav_downloads");
            Assert.Equal("Downloads", Title);
            driver.Menu("nav_settings");
            Assert.Equal("Settings", Title);
            driver.Menu("nav_discover");
            Assert.Equal("Discover", Title);
            // Besides the title, Discover is known by its featured hero view being present.
            Assert.NotNull(driver.Find("discover_featured"));

            driver.Menu("nav_search");
            // Search opens its own activity rather than a screen inside MainActivity, so the check
            // is on the activity name instead of the title.
            Assert.Equal("SearchActivity", driver.ActivityName);
        }

        [Fact]
        public void DiscoverShowsTheServersItemsInEachSection()
        {
            Assert.Equal("Quick links", Text("fragment_discover_sales_resources_text"));
            // TextsIn limits the lookup to one list, because title_text and the other item ids
            // repeat in every section and the screen-wide Texts would mix the sections together.
            Assert.Equal(new[] { "Technique guides", "Brochures", "Podcasts" }, TextsIn("fragment_discover_sales_resources_grid", "title_text"));
            // The hero is the newest What's New feature; the list holds the others.
            Assert.Equal("New: medial parapatellar approach to the knee", Text("discover_featured_text_title"));
            Assert.Equal(new[] { "Collection: Knee Arthroplasty Essentials", "Updated hip stem brochure", "Everything on spinal fusion", "New: mitral valve repair, part 1",
                "New: mitral valve repair, part 2", "New: mitral valve repair, part 3" }, TextsIn("fragment_discover_section_recent_recycle_view", "title_text"));
            Assert.Equal(new[] { "Lumbar Interbody Fusion Animation", "Off-Pump Coronary Bypass: Grand Rounds", "Direct Anterior Hip Replacement" },
                TextsIn("fragment_discover_section_wpsata_recycle_view", "title_text"));
            // This section's items use a different title id, TitleTextView, so it is read with
            // that id.
            Assert.Equal(new[] { "Research: two year spinal fusion outcomes" }, TextsIn("fragment_discover_section_sos_recycle_view", "TitleTextView"));
            // Each asset section shows ten items: here three other videos plus the first seven of
            // the series. The technique guide section is also 3 + 7, and the patient education
            // section is 2 + 8.
            Assert.Equal(new[] { "Total Knee Arthroplasty - Medial Parapatellar Approach", "Direct Anterior Hip Replacement", "Lumbar Interbody Fusion Animation" }.Concat(Series.Take(7)),
                TextsIn("fragment_discover_section_video_recycle_view", "asset_list_item_title"));
            Assert.Equal(new[] { "Spinal Fusion Clinical Outcomes Summary", "Knee System Surgical Technique Guide", "Cranial Plating Surgical Technique" }.Concat(Series.Take(7)),
                TextsIn("fragment_discover_section_technique_guide_recycle_view", "asset_list_item_title"));
            Assert.Equal(new[] { "Patient Education - Your New Knee", "Patient Education - Heart Valve Repair" }.Concat(Series.Take(8)),
                TextsIn("fragment_discover_section_patient_education_recycle_view", "asset_list_item_title"));

            // The server has more of each kind than its section shows, so every "view all" link shows.
            foreach (var viewAll in new[] { "recent", "video", "technique_guide", "patient_education" })
                Assert.NotNull(driver.Find("fragment_discover_section_" + viewAll + "_view_all"));
        }

        [Fact]
        public void ViewAllListsEveryItemOfItsKindGrouped()
        {
            // An id suffixed with "#n" means the n-th shown view with that id in screen order, so
            // this is the first quick link, "Technique guides".
            driver.Tap("title_text#1");
            Assert.Equal("Sales tools library", Title);
            Assert.Equal(new[] { "Surgical Technique Guides" }, Texts("grouped_asset_header_title"));
            // The header counts 3 stand-alone guides plus the 10 of the series, so 13 of 13, which
            // matches the 13 titles checked next.
            Assert.Equal("Showing 13 of 13", Text("grouped_asset_header_subTitle"));
            Assert.Equal(new[] { "Spinal Fusion Clinical Outcomes Summary", "Knee System Surgical Technique Guide", "Cranial Plating Surgical Technique" }.Concat(Series),
                Texts("SurgeryListItemViewTitleTextView"));

            // A procedure quick link lists its asset types as the others do.
            OnMainActivity(main => main.OnSalesResourceSectionSelected(new SalesResourceSectionItem("Procedures", ResourceType.Procedure, new List<string> { "VID" })));
            // With only the "VID" type, the list holds the two procedure videos and the ten series
            // items, 12 titles.
            Assert.Equal(new[] { "Total Knee Arthroplasty - Medial Parapatellar Approach", "Direct Anterior Hip Replacement" }.Concat(Series), Texts("SurgeryListItemViewTitleTextView"));

            // The "view all" of What's New (it shows as the server has more features than Discover
            // shows) opens every feature, grouped by month.
            driver.Back();
            // The first Back leaves the procedure list and the second leaves the library, which
            // brings Discover back so its What's New "view all" can be tapped.
            driver.Back();
            driver.Tap("fragment_discover_section_recent_view_all");
            // The hero and the six Discover items are joined here by an eighth feature that
            // Discover leaves out, and that eighth feature is why the link shows.
            Assert.Equal(new[] { "New: medial parapatellar approach to the knee", "Collection: Knee Arthroplasty Essentials", "Updated hip stem brochure", "Everything on spinal fusion",
                "New: mitral valve repair, part 1", "New: mitral valve repair, part 2", "New: mitral valve repair, part 3", "Collection: the whole valve repair series" },
                Texts("SurgeryListItemViewTitleTextView"));
            // The expected number of month headers comes from the repository's own features: each
            // distinct year and month of their dates makes one header. For example, features dated
            // in two months give two headers.
            var months = new Repository().GetWhatsNewAsync(10, ViewType.WhatsNew).Result.Select(f => f.Date.Value.ToString("yyyy-MM")).Distinct();
            Assert.Equal(months.Count(), Texts("collection_header_title").Count);

            // The "view all" of the latest videos opens them grouped by video type.
            driver.Back();
            // Back returns to Discover from the What's New list, so the video section's link can
            // be tapped.
            driver.Tap("fragment_discover_section_video_view_all");
            Assert.Equal(new[] { "Surgical Videos", "Animations" }, Texts("grouped_asset_header_title"));
            // Twelve surgical videos exist and the group shows ten of them. The single animation
            // forms its own group.
            Assert.Equal(new[] { "Showing 10 of 12", "Showing 1 of 1" }, Texts("grouped_asset_header_subTitle"));
        }

        [Fact]
        public void BrowseGoesFromSpecialtiesToTheAssetsOfATaxonByType()
        {
            driver.Menu("nav_browse_specialties");
            // "View all" comes first, so Orthopedics is the second row. Inside it, "Procedure" is
            // the second row, and Total Knee Arthroplasty is the first row below that.
            Assert.Equal(new[] { "View all", "Orthopedics", "Neurosurgery", "Cardiothoracic Surgery" }, Texts("item_text_view"));
            driver.Tap("item_text_view#2");
            Assert.Equal("Orthopedics", Title);
            Assert.Equal(new[] { "View all Orthopedics", "Procedure" }, Texts("item_text_view"));
            driver.Tap("item_text_view#2");
            Assert.Equal(new[] { "Total Knee Arthroplasty", "Total Hip Arthroplasty", "Spinal Fusion" }, Texts("item_text_view"));
            driver.Tap("item_text_view#1");

            Assert.Equal("Total Knee Arthroplasty", Title);
            Assert.Equal(new[] { "Surgical Videos", "Patient Education Animations", "Surgical Technique Guides" }, Texts("grouped_asset_header_title"));
            Assert.Equal(new[] { "Total Knee Arthroplasty - Medial Parapatellar Approach", "Patient Education - Your New Knee", "Knee System Surgical Technique Guide" },
                Texts("SurgeryListItemViewTitleTextView"));
            // The taxon's collections row holds ten of the eleven collections, in the same
            // heaviest-first order.
            Assert.Equal(Collections.Take(10), TextsIn("collectionListRecyclerView", "title_text"));
        }

        [Fact]
        public void BrowseViewModelsAreReleasedOnceTheirHandlersAreRemoved()
        {
            // The IDevice is taken from the app's own service locator, so the view models are
            // built with what the app gives them.
            var device = CommonServiceLocator.ServiceLocator.Current.GetInstance<IDevice>();
            // Each view model is created inside Released, a method that is never inlined. This way
            // no local in this test keeps it reachable. TaxonGroup comes from the shared locator
            // instead of being newly built.
            var released = new[] { Released(() => new BrowseSpecialtyViewModel(device)), Released(() => new TaxaViewModel(device)),
                Released(() => SurgeonApp.Droid.ViewModels.ViewModelLocator.Shared.TaxonGroup) };

            // The first collection frees the view models unless something still refers to them.
            // Waiting for finalizers and collecting again also frees objects that only finalizable
            // objects were keeping. If a handler on a static event still held a view model,
            // IsAlive would stay true.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.All(released, viewModel => Assert.False(viewModel.IsAlive));
        }

        /// <summary>A view model whose view went away, as its fragment leaves it.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeakReference Released(Func<BaseViewModel> create)
        {
            var viewModel = create();
            viewModel.RemoveEventHandlers();
            return new WeakReference(viewModel);
        }

        [Fact]
        public void FilterDialogSwitchesAssetTypeLocaleAndTaxonFilters()
        {
            // The unfiltered list is kept as the baseline that each reset of a filter must give
            // back.
            OpenKneeArthroplasty();
            var all = Texts("SurgeryListItemViewTitleTextView");

            // Asset type: only the videos, then all again.
            driver.Menu("menuFilter");
            // Filter rows are labelled text#n, and the checkbox with the same number belongs to
            // that row: row 1 is All and row 3 is Surgical Videos.
            Assert.Equal("All", FilterText(1));
            Assert.Equal("Surgical Videos", FilterText(3));
            driver.Tap("checkbox#3");
            driver.Tap("okButton");
            Assert.Equal(new[] { "Surgical Videos" }, Texts("grouped_asset_header_title"));
            Assert.Equal(new[] { "Total Knee Arthroplasty - Medial Parapatellar Approach" }, Texts("SurgeryListItemViewTitleTextView"));
            Assert.Null(driver.Find("content_layout"));
            driver.Menu("menuFilter");
            // Checking All again brings back the full list, which is compared with the baseline.
            driver.Tap("checkbox#1");
            driver.Tap("okButton");
            Assert.Equal(all, Texts("SurgeryListItemViewTitleTextView"));

            // Locale: German as well as English adds the German video, and off again.
            driver.Menu("menuFilter");
            // The third row of the dialog opens the locale choices, where German is the third
            // checkbox.
            driver.Tap("filter_text_item_text_view#3");
            Assert.Equal(new[] { "All", "English", "German" }, Texts("text"));
            driver.Tap("checkbox#3");
            driver.Tap("okButton");
            // Except leaves only the titles that were not in the English-only baseline, which here
            // is the one German video.
            Assert.Equal(new[] { "Knieendoprothetik - Medialer Zugang" }, Texts("SurgeryListItemViewTitleTextView").Except(all));
            driver.Menu("menuFilter");
            // Tapping German's checkbox a second time takes German out of the filter again.
            driver.Tap("filter_text_item_text_view#3");
            driver.Tap("checkbox#3");
            driver.Tap("okButton");
            Assert.Equal(all, Texts("SurgeryListItemViewTitleTextView"));

            // A type the taxon has nothing of leaves the list empty, and says so.
            driver.Menu("menuFilter");
            // The seventh type row is one this taxon has no assets of. The empty list must come
            // with a non-empty no-results message.
            driver.Tap("checkbox#7");
            driver.Tap("okButton");
            Assert.Empty(Texts("SurgeryListItemViewTitleTextView"));
            Assert.False(string.IsNullOrEmpty(Text("no_results_text_view")));
            driver.Menu("menuFilter");
            driver.Tap("checkbox#1");
            driver.Tap("okButton");
            Assert.Equal(all, Texts("SurgeryListItemViewTitleTextView"));

            // Taxon, in the What's New list: Neurosurgery keeps the features of its assets.
            OnMainActivity(main => main.OnViewAllSelected(ViewType.Feature, null, "What's new"));
            var features = Texts("SurgeryListItemViewTitleTextView");
            driver.Menu("action_filters");
            Assert.Equal(new[] { "All", "Orthopedics", "Neurosurgery", "Cardiothoracic Surgery" }, Texts("text"));
            driver.Tap("checkbox#3");
            driver.Tap("okButton");
            var neurosurgery = Texts("SurgeryListItemViewTitleTextView");
            Assert.NotEmpty(neurosurgery);
            // Neurosurgery must keep some features but fewer than the unfiltered list, which shows
            // the taxon filter actually narrowed the list.
            Assert.True(neurosurgery.Count < features.Count);
            driver.Menu("action_filters");
            driver.Tap("checkbox#1");
            driver.Tap("okButton");
            Assert.Equal(features, Texts("SurgeryListItemViewTitleTextView"));
        }

        [Fact]
        public void CollectionsListDetailAndShare()
        {
            // What the collections row's "view all" opens (it shows once there are more than ten).
            OnMainActivity(main => main.OnViewAllCollectionsSelected(ViewType.Browse));
            Assert.Equal("Collection library", Title);
            Assert.Equal(Collections, Texts("SurgeryListItemViewTitleTextView"));
            // The count label is singular for one item ("Item: 1") and plural otherwise. The
            // counts follow the same heaviest-first order as the titles.
            Assert.Equal(new[] { "Items: 4", "Items: 3", "Items: 2", "Item: 1", "Item: 1", "Items: 2", "Items: 2", "Item: 1", "Item: 1", "Item: 1", "Items: 10" }, Texts("item_count_text"));

            // The first collection has four items, as its "Items: 4" label says, and one of them
            // is the German video.
            driver.Tap("SurgeryListItemViewTitleTextView#1");
            Assert.Equal("CollectionDetailActivity", driver.ActivityName);
            Assert.Equal("Knee Arthroplasty Essentials", Text("textView_title"));
            Assert.StartsWith("Approach video, technique guide", Text("textView_content"));
            Assert.Equal(4, Texts("SurgeryListItemViewTitleTextView").Count);
            Assert.Contains("Knieendoprothetik - Medialer Zugang", Texts("SurgeryListItemViewTitleTextView"));

            driver.Menu("menu_share");
            // Sharing goes through a chooser, whose EXTRA_INTENT extra holds the real intent.
            // LastExternalIntent is the most recent intent the app sent out of itself.
            var email = (Android.Content.Intent)app.LastExternalIntent().GetParcelableExtra(Android.Content.Intent.ExtraIntent);
            Assert.Equal(Android.Content.Intent.ActionSendto, email.Action);
            Assert.StartsWith("mailto:", email.Data.ToString());
            // The collection title is percent-encoded in the mailto link, so spaces appear as %20.
            Assert.Contains("Knee%20Arthroplasty%20Essentials", email.Data.ToString());
        }

        [Fact]
        public void AssetDetailShowsTheAssetPlaysItsStreamAndShares()
        {
            // The first asset title on Discover is the first item of the video section.
            driver.Tap("asset_list_item_title#1");
            Assert.Equal("AssetDetailActivity", driver.ActivityName);
            Assert.Equal("Total Knee Arthroplasty - Medial Parapatellar Approach", Text("titleTextView"));
            Assert.Equal("12:34", Text("durationTextView"));
            Assert.Equal("Jane Miller MD", Text("presenterTextView"));
            Assert.Equal(new[] { "Patient Education - Your New Knee", "Knee System Surgical Technique Guide" }, Texts("asset_list_item_title"));

            driver.Tap("playImageView");
            var video = driver.Find<VideoView>("videoView");
            Assert.NotNull(video);
            Assert.True(video.IsPlaying);
            // The stream address is the content server's download path for the asset, and the
            // sign-in token is passed as a query parameter.
            Assert.StartsWith(ContentServerFixture.Url + "/api/assets/1001/download", video.VideoUri.ToString());
            Assert.Contains("access_token=" + Settings.AuthenticationToken, video.VideoUri.ToString());
            // The buffering indicator is gone once the video is playing.
            Assert.Null(driver.Find("video_view_progress_bar"));

            driver.Menu("action_share");
            var send = (Android.Content.Intent)app.LastExternalIntent().GetParcelableExtra(Android.Content.Intent.ExtraIntent);
            Assert.Equal(Android.Content.Intent.ActionSend, send.Action);
            Assert.EndsWith("/assets/1001", send.GetStringExtra(Android.Content.Intent.ExtraText));
        }

        [Fact]
        public void PlayTheServerRefusesOffersPlayAgain()
        {
            // The token is swapped for one the server refuses and is put back in a finally block.
            // Settings are static and kept in the class's HOME, so a leftover bad token would
            // break every later test of the class.
            var token = Settings.AuthenticationToken;
            Settings.AuthenticationToken = "revoked";
            try
            {
                driver.Tap("asset_list_item_title#1");
                driver.Tap("playImageView");
                // The dialog reporting that the server refused the stream is dismissed.
                driver.Dialog("ok");
            }
            finally
            {
                Settings.AuthenticationToken = token;
            }

            // The play button is back, ready for another try.
            var play = driver.Find("playImageView");
            Assert.NotNull(play);
            // Play must still be clickable after the failure, so the user can try again.
            Assert.True(play.HasClickHandlers);
        }

        [Fact]
        public async Task OpeningADocumentFetchesItAndHandsItToAViewer()
        {
            // The document comes as over a network, after the screen has shown that it is loading.
            using (var slow = new SlowFile(ServerFile("1004.pdf")))
            {
                // The asset's row in the content database now points at the local slow server. The
                // finally block puts the address back, because the database outlives each test's
                // restart.
                await SetStreamUrl("1004", slow.Url);
                try
                {
                    // The video section takes titles 1 to 10, so 11 is the first technique guide
                    // and 12 is the knee guide.
                    driver.Tap("asset_list_item_title#12");
                    Assert.Equal("Knee System Surgical Technique Guide", Text("titleTextView"));

                    var play = driver.Find("playImageView");
                    // The click runs on the UI thread without waiting for the app to settle, since
                    // the fetch would wait forever on the held-back data.
                    driver.Device.Run(() => play.PerformClick());
                    // Requested completes once the server has sent its headers. The loading
                    // indicator is checked while the body is still held back.
                    await slow.Requested.WaitAsync(TimeSpan.FromSeconds(30));
                    await Until(() => driver.Find("asset_detail_pdf_loading_progress_bar") != null);
                    slow.SendHalf();
                    slow.SendRest();
                    // After both halves are sent, Settle lets the app finish saving the file and
                    // hand it to a viewer.
                    driver.Settle();

                    var view = app.LastExternalIntent();
                    Assert.Equal(Android.Content.Intent.ActionView, view.Action);
                    Assert.Equal("application/pdf", view.Type);
                    var asset = Asset("1004");
                    Assert.Equal(ServerFile("1004.pdf"), File.ReadAllBytes(asset.LocalUrl));
                    // Not a download the user asked for.
                    Assert.Null(driver.Find("Action_Remove_Downloaded_File"));
                    // The download item stays in the options menu and the remove item does not
                    // appear, because a fetch made only for viewing is not a download.
                    Assert.True(driver.Device.Run(() => driver.Device.OptionsMenu(driver.Device.TopActivity).FindItem(SurgeonApp.Droid.Resource.Id.action_download).IsVisible));
                }
                finally
                {
                    await SetStreamUrl("1004", ContentServerFixture.Url + "/api/assets/1004/download");
                }
            }
        }

        [Fact]
        public async Task LeavingADocumentWhileItLoadsDeletesThePartialFile()
        {
            using (var slow = new SlowFile(ServerFile("1004.pdf")))
            {
                await SetStreamUrl("1004", slow.Url);
                try
                {
                    driver.Tap("asset_list_item_title#12");
                    var play = driver.Find("playImageView");
                    driver.Device.Run(() => play.PerformClick());
                    await slow.Requested.WaitAsync(TimeSpan.FromSeconds(30));
                    // Half of the file is sent, and the test waits until the partial file is on
                    // disk.
                    slow.SendHalf();
                    var asset = Asset("1004");
                    await Until(() => File.Exists(asset.LocalUrl));

                    // Leaving the screen cancels the fetch.
                    driver.Back();
                    driver.Settle();
                    // After the screen is left, the partial file must vanish and the asset's
                    // status must go back to Unknown.
                    await Until(() => !File.Exists(asset.LocalUrl));
                    Assert.Equal(DownloadStatus.Unknown, StatusOf(asset));
                }
                finally
                {
                    await SetStreamUrl("1004", ContentServerFixture.Url + "/api/assets/1004/download");
                }
            }
        }

        [Fact]
        public void DownloadSavesTheFileRemoveDeletesItAndDownloadsFollows()
        {
            // Patient education titles follow the 20 titles of the video and technique guide
            // sections, so 22 is the second item of the patient education section.
            driver.Tap("asset_list_item_title#22");
            Assert.Equal("Patient Education - Heart Valve Repair", Text("titleTextView"));
            driver.Menu("action_download");
            var asset = Asset("1007");
            Assert.Equal(ServerFile("1007.mp4"), File.ReadAllBytes(asset.LocalUrl));
            Assert.Equal(DownloadStatus.Downloaded, StatusOf(asset));
            // Share and the item named Closed are left out of the check, so the download item must
            // have given way to the remove item.
            Assert.Equal(new[] { "Action_Remove_Downloaded_File" }, MenuItems().Where(i => i != "action_share" && i != "Closed"));

            driver.Back();
            driver.Menu("nav_downloads");
            Assert.Equal(new[] { "Patient Education - Heart Valve Repair" }, Texts("SurgeryListItemViewTitleTextView"));
            Assert.Equal("Downloaded", Text("DownloadStatusTextView"));

            // A content update keeps the download of an asset that is still in the content.
            driver.Menu("nav_settings");
            // This runs a content update. The downloaded asset is still in the content, so its
            // file and its row in Downloads must survive the update.
            driver.Tap("fragment_settings_click_update_content");
            driver.Menu("nav_downloads");
            Assert.Equal(new[] { "Patient Education - Heart Valve Repair" }, Texts("SurgeryListItemViewTitleTextView"));
            Assert.True(File.Exists(asset.LocalUrl));

            driver.Tap("SurgeryListItemViewTitleTextView");
            // Removing the download from the detail screen deletes the file, clears the status and
            // brings the download item back.
            driver.Menu("Action_Remove_Downloaded_File");
            Assert.False(File.Exists(asset.LocalUrl));
            Assert.Equal(DownloadStatus.Unknown, StatusOf(asset));
            Assert.Contains("action_download", MenuItems());

            driver.Back();
            driver.Menu("nav_discover");
            // Switching to Discover and back shows the downloads screen again, which now has
            // nothing in it.
            driver.Menu("nav_downloads");
            Assert.Empty(Texts("SurgeryListItemViewTitleTextView"));
            Assert.Equal("You have no downloads.", Text("no_results_text_view"));
        }

        [Fact]
        public async Task CancelStopsADownloadInProgress()
        {
            // The video comes from a server that sends half of it and then waits, as a slow
            // network would.
            using (var slow = new SlowFile(new byte[4096]))
            {
                await SetStreamUrl("1002", slow.Url);
                try
                {
                    driver.Tap("asset_list_item_title#2");
                    Assert.Equal("Direct Anterior Hip Replacement", Text("titleTextView"));
                    var activity = driver.Device.TopActivity;
                    // The menu item is looked up and then selected on the UI thread. Driver.Menu
                    // would wait for a settle that cannot come while the server holds back data.
                    var download = driver.Device.Run(() => driver.Device.OptionsMenu(activity).FindItem(SurgeonApp.Droid.Resource.Id.action_download));
                    // Picked on the UI thread without waiting for the app to settle: the download stays busy.
                    driver.Device.Run(() => driver.Device.SelectOptionsItem(activity, download));
                    await slow.Requested.WaitAsync(TimeSpan.FromSeconds(30));
                    // The download replaces the item's icon with an action view that shows
                    // progress. The test waits for that view before it sends data.
                    await Until(() => ((Android.Views.MenuItem)download).ActionView != null);
                    slow.SendHalf();
                    var progress = driver.Device.Run(() => ((Android.Views.MenuItem)download).ActionView.FindViewById<ProgressBar>(SurgeonApp.Droid.Resource.Id.download_progress_bar));
                    await Until(() => progress.Progress == 50);
                    Assert.Equal(DownloadStatus.Downloading, StatusOf(Asset("1002")));

                    // Clicking the progress view cancels the download. The file, the status and
                    // the action view must then all be gone.
                    driver.Device.Run(() => ((Android.Views.MenuItem)download).ActionView.PerformClick());
                    driver.Settle();

                    var asset = Asset("1002");
                    Assert.Equal(DownloadStatus.Unknown, StatusOf(asset));
                    Assert.False(File.Exists(asset.LocalUrl));
                    Assert.Contains("action_download", MenuItems());
                    Assert.Null(driver.Device.Run(() => ((Android.Views.MenuItem)download).ActionView));
                }
                finally
                {
                    await SetStreamUrl("1002", ContentServerFixture.Url + "/api/assets/1002/download");
                }
            }
        }

        [Fact]
        public void DownloadTheServerRefusesLeavesNoFile()
        {
            // The asset screen is opened with the good token, and the token is revoked only for
            // the download itself.
            var token = Settings.AuthenticationToken;
            driver.Tap("asset_list_item_title#3");
            Settings.AuthenticationToken = "revoked";
            try
            {
                driver.Menu("action_download");
            }
            finally
            {
                Settings.AuthenticationToken = token;
            }

            var asset = Asset("1003");
            Assert.Equal(DownloadStatus.Errored, StatusOf(asset));
            // A failed download may leave no file or an empty one, but never a file with content.
            Assert.False(File.Exists(asset.LocalUrl) && new FileInfo(asset.LocalUrl).Length > 0);
            Assert.Contains("action_download", MenuItems());
            Assert.DoesNotContain("Action_Remove_Downloaded_File", MenuItems());

            // The row offers to try again; the second try, with the token, saves the file.
            driver.Back();
            driver.Menu("nav_browse_specialties");
            // This goes Orthopedics, then Procedure, then Spinal Fusion, the third procedure,
            // whose list holds the animation that failed.
            driver.Tap("item_text_view#2");
            driver.Tap("item_text_view#2");
            driver.Tap("item_text_view#3");
            // Driver ids count from 1, so the list index is shifted by one to get the row.
            var row = Texts("SurgeryListItemViewTitleTextView").IndexOf("Lumbar Interbody Fusion Animation") + 1;
            driver.Tap("SurgeryListItemViewActionButton#" + row);
            // The row's menu offers a retry because of the errored status. Back closes that menu
            // before it is opened again.
            Assert.Contains("Retry download", driver.Screen());
            driver.Back();
            driver.Tap("SurgeryListItemViewActionButton#" + row);
            driver.Menu("share_download_book_menu_download");
            Assert.Equal(DownloadStatus.Downloaded, StatusOf(asset));
            Assert.Equal(ServerFile("1003.mp4"), File.ReadAllBytes(asset.LocalUrl));
            driver.Tap("SurgeryListItemViewActionButton#" + row);
            driver.Menu("share_download_book_menu_remove");
            Assert.False(File.Exists(asset.LocalUrl));
        }

        [Fact]
        public void RowMenuDownloadsSharesAndRemovesThroughTheDownloadManager()
        {
            OpenKneeArthroplasty();
            var asset = Asset("1006");

            // This row menu acts on the second row of the knee list. Each action opens the menu
            // again, because picking an item closes it.
            driver.Tap("SurgeryListItemViewActionButton#2");
            driver.Menu("share_download_book_menu_download");
            Assert.Equal("Downloaded", Text("DownloadStatusTextView"));
            Assert.Equal(DownloadStatus.Downloaded, StatusOf(asset));
            Assert.Equal(ServerFile("1006.mp4"), File.ReadAllBytes(asset.LocalUrl));

            driver.Tap("SurgeryListItemViewActionButton#2");
            driver.Menu("share_book_menu_share");
            var send = (Android.Content.Intent)app.LastExternalIntent().GetParcelableExtra(Android.Content.Intent.ExtraIntent);
            Assert.Equal(Android.Content.Intent.ActionSend, send.Action);

            driver.Tap("SurgeryListItemViewActionButton#2");
            driver.Menu("share_download_book_menu_remove");
            // After removal the row no longer shows a download status.
            Assert.Null(driver.Find("DownloadStatusTextView"));
            Assert.Equal(DownloadStatus.Unknown, StatusOf(asset));
            Assert.False(File.Exists(asset.LocalUrl));
        }

        [Fact]
        public void LinkToAnAssetOpensItAndAnUnknownOneOffersTheBrowser()
        {
            driver.OpenLink("https://www.surgeon-resources.example/resources/MTAwMQ/knee-video");
            Assert.Equal("AssetDetailActivity", driver.ActivityName);
            Assert.Equal("Total Knee Arthroplasty - Medial Parapatellar Approach", Text("titleTextView"));

            const string unknown = "https://www.surgeon-resources.example/resources/OTk5OQ/gone";
            driver.OpenLink(unknown);
            // A link to an asset the content does not have goes to InterceptActivity. Its "ok"
            // hands the same address to a browser and leaves the previous screen on top.
            Assert.Equal("InterceptActivity", driver.ActivityName);
            driver.Dialog("ok");
            var browse = app.LastExternalIntent();
            Assert.Equal(Android.Content.Intent.ActionView, browse.Action);
            Assert.Equal(unknown, browse.Data.ToString());
            Assert.Equal("AssetDetailActivity", driver.ActivityName);
        }

        [Fact]
        public async Task NewerCurrentFeatureReplacesTheHero()
        {
            // Content built before the server's newest feature: the hero is the one before it.
            var sqlite = CommonServiceLocator.ServiceLocator.Current.GetInstance<ISQLite>();
            // Deleting the newest What's New row makes the content look as if it was built before
            // that feature. The restart makes the app read the changed content.
            await sqlite.GetAsyncConnection(DatabaseNames.DATABASE_NAME).ExecuteAsync("DELETE FROM WhatsNew WHERE Id = ?", 1);
            Restart();
            Assert.Equal("Collection: Knee Arthroplasty Essentials", Text("discover_featured_text_title"));

            var built = Settings.ContentBuildDate;
            // The build date is set to a day earlier while the job runs, and it is restored
            // afterwards so later tests see the real date.
            Settings.ContentBuildDate = DateTime.Now.AddDays(-1);
            try
            {
                // The job service is run directly on the UI thread with the app's Application,
                // then Settle waits for it to finish.
                driver.Device.Run(() => JobServiceManager.RunJobService<UpdateCurrentFeatureJobService>(driver.Device.Application, UpdateCurrentFeatureJobService.TAG, JobParameter.Default()));
                driver.Settle();
            }
            finally
            {
                Settings.ContentBuildDate = built;
            }

            Assert.Equal("New: medial parapatellar approach to the knee", Text("discover_featured_text_title"));
            // The fetched feature must be stored exactly once, with no duplicate row for its id.
            Assert.Equal(1, await new Repository().GetFeatureCountForIdAsync(1));

            // The hero opens the new feature only.
            driver.Tap("discover_featured");
            // Tapping the hero must add only the asset screen on top of the main activity, with no
            // list in between.
            Assert.Equal(new[] { "MainActivity", "AssetDetailActivity" }, driver.Device.Run(() => driver.Device.Activities.Select(a => a.GetType().Name).ToList()));
            Assert.Equal("Total Knee Arthroplasty - Medial Parapatellar Approach", Text("titleTextView"));
        }

        /// <summary>A new process of the app on the same data, launched.</summary>
        void Restart()
        {
            // The app's restart only boots a new process. Launching it is what opens the main
            // screen.
            app.Restart();
            app.Launch();
        }

        // What a finger and an eye do on the screen.

        string Title => driver.Device.Run(() => (driver.Device.TopActivity as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar?.Title);

        /// <summary>
        /// This gives null when no view with that id is shown.
        /// </summary>
        string Text(string id) => driver.Find<TextView>(id)?.Text;

        List<string> Texts(string id) => app.Texts(id);

        /// <summary>The texts of the views with this id name inside the shown view named list.</summary>
        List<string> TextsIn(string list, string id)
        {
            // The id name is turned into its resource id once. The view tree is then walked on the
            // UI thread.
            var idValue = driver.Device.ResourceTable.GetId("id", id);
            return driver.Device.Run(() => Descendants(driver.Find(list)).Where(v => v.Id == idValue).OfType<TextView>().Select(t => t.Text).ToList());
        }

        static IEnumerable<Android.Views.View> Descendants(Android.Views.View view)
        {
            // A view that is not a group yields nothing. That includes a list that is not shown,
            // because Find then gives null.
            if (!(view is Android.Views.ViewGroup group))
                yield break;
            for (var i = 0; i < group.ChildCount; i++)
            {
                // Each child comes before its own descendants (depth first), so texts come out in
                // layout order.
                yield return group.GetChildAt(i);
                foreach (var child in Descendants(group.GetChildAt(i)))
                    yield return child;
            }
        }

        string FilterText(int position) => Text("text#" + position);

        List<string> MenuItems() => driver.Device.Run(() =>
        {
            var menu = driver.Device.OptionsMenu(driver.Device.TopActivity);
            // Only visible items are listed, each by its resource name, so hidden items do not
            // count as offered.
            return Enumerable.Range(0, menu.Size()).Select(menu.GetItem).Where(i => i.IsVisible).Select(i => driver.Device.ResourceTable.GetName(i.ItemId)).ToList();
        });

        void OpenKneeArthroplasty()
        {
            driver.Menu("nav_browse_specialties");
            driver.Tap("item_text_view#2");
            driver.Tap("item_text_view#2");
            driver.Tap("item_text_view#1");
            Assert.Equal("Total Knee Arthroplasty", Title);
        }

        /// <summary>Does on the main screen what one of its fragments does when its link is tapped.</summary>
        void OnMainActivity(Action<MainActivity> action)
        {
            // The cast fails if another activity is on top, so this works only while the main
            // screen is showing.
            driver.Device.Run(() => action((MainActivity)driver.Device.TopActivity));
            driver.Settle();
        }

        /// <summary>
        /// This blocks on the repository's task and reads the asset row as it is now.
        /// </summary>
        static AssetItem Asset(string id) => new Repository().GetAssetByIdAsync(id).Result;

        /// <summary>
        /// The shared download manager keys status by asset id and hash.
        /// </summary>
        static DownloadStatus StatusOf(AssetItem asset) => ManagerBase<DownloadManager>.Shared.DownloadStatusForAsset(asset.Id, asset.Hash);

        /// <summary>
        /// These are the bytes the content server serves, used to check that saved files match them
        /// exactly.
        /// </summary>
        static byte[] ServerFile(string name) => File.ReadAllBytes(Path.Combine(ContentServerFixture.RepositoryRoot(), "stubs", "Server", "Data", "files", name));

        static Task SetStreamUrl(string assetId, string url)
        {
            var sqlite = CommonServiceLocator.ServiceLocator.Current.GetInstance<ISQLite>();
            // This writes the asset's stream address straight into the content database the app
            // reads.
            return sqlite.GetAsyncConnection(DatabaseNames.DATABASE_NAME).ExecuteAsync("UPDATE Assets SET streamUrl = ? WHERE Id = ?", url, assetId);
        }

        static async Task Until(Func<bool> condition)
        {
            // This polls every 50 ms, at most 600 times, so about 30 seconds. The closing assert
            // checks again, so a timeout fails the test.
            for (var i = 0; i < 600 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }

        /// <summary>
        /// One file over HTTP from this machine: it answers the first request with the headers,
        /// sends the first half when told, and the rest when told, until the client goes.
        /// </summary>
        sealed class SlowFile : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which Url reads back.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// The gates run their continuations asynchronously, so the test thread that opens a
            /// gate does not run Serve's writes inline.
            /// </summary>
            readonly TaskCompletionSource<bool> half = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            readonly TaskCompletionSource<bool> rest = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            readonly TaskCompletionSource<bool> requested = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            readonly byte[] content;

            public SlowFile(byte[] content)
            {
                this.content = content;
                listener.Start();
                // Serve handles a single connection, the first one accepted.
                Task.Run(Serve);
            }

            public string Url => $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/video.mp4";

            public Task Requested => requested.Task;

            public void SendHalf() => half.TrySetResult(true);

            public void SendRest() => rest.TrySetResult(true);

            async Task Serve()
            {
                try
                {
                    using (var client = await listener.AcceptTcpClientAsync())
                    using (var stream = client.GetStream())
                    {
                        var request = new StringBuilder();
                        var buffer = new byte[1024];
                        // Input is read until the blank line that ends the request headers. The
                        // request itself is not inspected.
                        while (!request.ToString().Contains("\r\n\r\n"))
                            request.Append(Encoding.ASCII.GetString(buffer, 0, await stream.ReadAsync(buffer, 0, buffer.Length)));
                        // Content-Length announces the whole file, which is what lets the client
                        // report progress while only half has come.
                        var headers = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: {content.Length}\r\n\r\n");
                        await stream.WriteAsync(headers, 0, headers.Length);
                        // Requested is signalled only after the headers are out, so the client
                        // already knows the size when the test acts.
                        requested.TrySetResult(true);
                        await half.Task;
                        // The first half is Length / 2 bytes rounded down, and the rest gets the
                        // remainder. For 5 bytes, 2 are sent and then 3.
                        await stream.WriteAsync(content, 0, content.Length / 2);
                        await rest.Task;
                        await stream.WriteAsync(content, content.Length / 2, content.Length - content.Length / 2);
                        // Until the client closes the connection.
                        while (await stream.ReadAsync(buffer, 0, buffer.Length) > 0)
                        {
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                }
            }

            public void Dispose()
            {
                // Opening both gates lets a Serve that is still waiting finish. Stopping the
                // listener ends an accept that is still pending.
                half.TrySetResult(true);
                rest.TrySetResult(true);
                listener.Stop();
            }
        }
    }

    /// <summary>A link to an asset while nobody is signed in.</summary>
    public class SignedOutLinkTests : TestHome
    {
        /// <summary>
        /// TestHome gives this test a fresh HOME, and the app starts with an empty data folder, so
        /// nobody is signed in.
        /// </summary>
        [Fact]
        public void LinkGoesThroughSignInAndThenOpensTheAsset()
        {
            ContentServerFixture.EnsureStarted();
            using (var app = AppHost.Start())
            {
                app.Driver.OpenLink("https://www.surgeon-resources.example/resources/MTAwNA/knee-guide");
                Assert.Equal("InterceptActivity", app.Driver.ActivityName);

                // The dialog's neutral button leads to sign-in, because no user is signed in.
                app.Driver.Dialog("neutral");
                Assert.Equal("InterceptUnauthorizedActivity", app.Driver.ActivityName);
                SignedInApp.SignIn(app.Driver);

                // After sign-in the app goes on to the linked asset instead of the main screen.
                Assert.Equal("AssetDetailActivity", app.Driver.ActivityName);
                Assert.Equal("Knee System Surgical Technique Guide", app.Driver.Find<TextView>("titleTextView").Text);
            }
        }
    }
}
