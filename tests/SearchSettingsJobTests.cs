/*
 * Drives the search and settings screens through the Driver on a device that the shared
 * SignedInDevice gives, signed in with content built, and disposes the app at the end of each
 * test. The search tests type into the search view, tap go and read list texts by id, checking
 * suggestions, results, recent searches and the offline fallback to the local database. One test
 * calls SearchManager directly to check the paging counts. The settings tests check the intents
 * handed to other apps, a content update, the privacy switch and the video quality choice. Tests
 * that switch connectivity off restore it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Plugin.Connectivity;
using SurgeonApp.Common.Managers;
using Xunit;

namespace SurgeonApp.Tests
{
    /// <summary>
    /// The search, settings, privacy and video quality jobs, driven on the stand-in host against
    /// the content server replacement, signed in with the content built.
    /// </summary>
    public class SearchSettingsJobTests : TestHome, IClassFixture<SignedInDevice>
    {
        /// <summary>
        /// One instance serves every test of the class, as IClassFixture gives.
        /// </summary>
        readonly SignedInDevice signedIn;

        public SearchSettingsJobTests(SignedInDevice signedIn)
        {
            this.signedIn = signedIn;
        }

        [Fact]
        public void SearchSuggestsOnlineShowsTheHitsAsLocalAssetsAndKeepsAHitAsRecent()
        {
            using (var app = signedIn.Start(Home))
            {
                app.Driver.Menu("nav_search");
                Assert.Equal("SearchActivity", app.Driver.ActivityName);
                // Before any search, the empty state shows the search description.
                Assert.Equal(app.Text("SEARCH_DESCRIPTION"), app.Driver.Find<TextView>("no_results_text_view").Text);

                // A search that finds nothing says so, and is not kept.
                app.Driver.Type("searchView_general", "zzqx");
                app.Driver.Tap("search_go_btn");
                Assert.Equal(app.Text("TRY_CHANGING_YOUR_FILTERS"), app.Driver.Find<TextView>("no_results_text").Text);
                // With no content layout and no result titles, the failed search shows only the
                // message; the later recent list shows it was not saved either.
                Assert.Null(app.Driver.Find("content_layout"));
                Assert.Empty(app.Texts("SurgeryListItemViewTitleTextView"));

                // Under three letters the suggestions are recent searches (none yet); from three the server's titles.
                app.Driver.Type("searchView_general", "kn");
                // Two letters bring no server suggestions, and no recent searches exist yet, so
                // the list is empty.
                Assert.Empty(app.Texts("list_item_line1"));
                app.Driver.Type("searchView_general", "kne");
                // From the third letter the suggestions are the server's titles, written with
                // colons as the server sends them.
                Assert.Equal(new[] { "Patient Education: Your New Knee", "Total Knee Arthroplasty: Medial Parapatellar Approach", "Knee System Surgical Technique Guide" }, app.Texts("list_item_line1"));

                // The server's hits, shown as the local assets (with their local titles), and the matching collections.
                app.Driver.Type("searchView_general", "knee");
                app.Driver.Tap("search_go_btn");
                var kneeHits = new[] { "Patient Education - Your New Knee", "Total Knee Arthroplasty - Medial Parapatellar Approach", "Knee System Surgical Technique Guide" };
                // The result titles use dashes where the suggestions had colons, which shows the
                // rows come from the local database and not from the server's response.
                Assert.Equal(kneeHits, app.Texts("SurgeryListItemViewTitleTextView"));
                // title_text holds the title of the matching collection.
                Assert.Equal(new[] { "Knee Arthroplasty Essentials" }, app.Texts("title_text"));


                // Back leaves search for MainActivity; on return, the submitted knee is the only
                // recent search.
                app.Driver.Back();
                Assert.Equal("MainActivity", app.Driver.ActivityName);
                app.Driver.Menu("nav_search");
                Assert.Equal(new[] { "knee" }, app.Texts("list_item_line1"));

                // On the next visit the suggestions are for the new text, not the last visit's.
                app.Driver.Type("searchView_general", "hip");
                // The suggestions follow the newly typed text rather than replaying the previous
                // visit's list.
                Assert.Equal(new[] { "Direct Anterior Hip Replacement", "Hip Stem Product Brochure" }, app.Texts("list_item_line1"));

                // Back from the suggestions for a new text shows the earlier results again, once each.
                app.Driver.Type("searchView_general", "knee");
                app.Driver.Tap("search_go_btn");
                // Typing a new text without submitting only opens suggestions, which Back then
                // closes.
                app.Driver.Type("searchView_general", "spinal");
                app.Driver.Back();
                // The knee results return once each, with no duplicated rows, and no suggestion
                // list remains.
                Assert.Equal(kneeHits, app.Texts("SurgeryListItemViewTitleTextView"));
                Assert.Equal(new[] { "Knee Arthroplasty Essentials" }, app.Texts("title_text"));
                Assert.Empty(app.Texts("list_item_line1"));

                // Typing again from those results suggests for the new text.
                app.Driver.Type("searchView_general", "hip");
                Assert.Equal(new[] { "Direct Anterior Hip Replacement", "Hip Stem Product Brochure" }, app.Texts("list_item_line1"));
            }
        }

        [Fact]
        public void RecentSearchesRerunAndAreRemovedOneByOneOrAllAtOnce()
        {
            using (var app = signedIn.Start(Home))
            {
                // Each keyword is searched on its own visit and left with Back, so both are saved.
                foreach (var keywords in new[] { "knee", "hip" })
                {
                    app.Driver.Menu("nav_search");
                    app.Driver.Type("searchView_general", keywords);
                    app.Driver.Tap("search_go_btn");
                    app.Driver.Back();
                }
                app.Driver.Menu("nav_search");
                // Newest first: hip was searched last.
                Assert.Equal(new[] { "hip", "knee" }, app.Texts("list_item_line1"));

                // Tapping a recent search runs it again, and it moves to the top.
                app.Driver.Tap("list_item_line1#2");
                // The tapped search fills the query and runs again, giving the three knee hits.
                Assert.Equal("knee", app.Driver.Find<Android.Support.V7.Widget.SearchView>("searchView_general").Query);
                Assert.Equal(3, app.Texts("SurgeryListItemViewTitleTextView").Count);
                app.Driver.Back();
                app.Driver.Menu("nav_search");
                // After the rerun, knee is the most recent search again.
                Assert.Equal(new[] { "knee", "hip" }, app.Texts("list_item_line1"));

                // delete_image#2 is the row for hip, now second, and the confirmation names it.
                app.Driver.Tap("delete_image#2");
                Assert.Equal("Remove hip from recent searches?", ((AlertDialog)app.Driver.TopDialog).Message);
                app.Driver.Dialog("ok");
                Assert.Equal(new[] { "knee" }, app.Texts("list_item_line1"));

                // Clear all asks first; once confirmed, the recent list's parentView is gone and
                // the empty state returns.
                app.Driver.Tap("fragmentTitle_ClearAllButton");
                Assert.Equal(app.Text("ButtonClearRecents"), ((AlertDialog)app.Driver.TopDialog).Message);
                app.Driver.Dialog("ok");
                Assert.Null(app.Driver.Find("parentView"));
                Assert.Equal(app.Text("SEARCH_DESCRIPTION"), app.Driver.Find<TextView>("no_results_text_view").Text);
            }
        }

        [Fact]
        public void OfflineSearchSuggestsRecentSearchesAndSearchesTheLocalDatabase()
        {
            using (var app = signedIn.Start(Home))
            {
                app.Driver.Menu("nav_search");
                app.Driver.Type("searchView_general", "knee");
                app.Driver.Tap("search_go_btn");
                app.Driver.Back();

                // Going offline after one online search, so that a recent search exists for the
                // offline suggestions.
                CrossConnectivity.Current.SetConnected(false);
                try
                {
                    app.Driver.Menu("nav_search");
                    app.Driver.Type("searchView_general", "kne");
                    // Offline, even three letters give only the matching recent searches and no
                    // server titles.
                    Assert.Equal(new[] { "knee" }, app.Texts("list_item_line1"));

                    app.Driver.Type("searchView_general", "hip");
                    app.Driver.Tap("search_go_btn");
                    // The offline search warns that a connection is needed, yet still lists the
                    // hip assets from the local database.
                    Assert.Equal(app.Text("CONNECT_TO_INTERNET_FOR_SEARCH"), app.Driver.Find<TextView>("message_text_view").Text);
                    Assert.Equal(new[] { "Direct Anterior Hip Replacement", "Hip Stem Product Brochure" }, app.Texts("SurgeryListItemViewTitleTextView"));

                    app.Driver.Type("searchView_general", "zzqx");
                    app.Driver.Tap("search_go_btn");
                    Assert.Equal(app.Text("TRY_CHANGING_YOUR_FILTERS"), app.Driver.Find<TextView>("no_results_text").Text);
                    // No local match gives the same no-results message as online.
                    Assert.Empty(app.Texts("SurgeryListItemViewTitleTextView"));
                }
                finally
                {
                    // Connectivity is restored even if an assert fails, so later tests run online.
                    CrossConnectivity.Current.SetConnected(true);
                }
            }
        }

        [Fact]
        public async Task OnlineSearchPagesByTheServersTotalCountAndOfflineByTheLocalCount()
        {
            using (var app = signedIn.Start(Home))
            {
                var search = ManagerBase<SearchManager>.Shared;

                // Pages 1 and 2 with two per page; Count on both is the server's total of three,
                // not the page size.
                var first = await search.OnlineSearchAssetsAsync("knee", 1, 2, null);
                var second = await search.OnlineSearchAssetsAsync("knee", 2, 2, null);
                Assert.False(first.HasError || second.HasError);
                Assert.Equal(3, first.Count);
                Assert.Equal(3, second.Count);
                // Together the two pages hold all three hits in the server's order.
                Assert.Equal(new[] { "1006", "1001", "1004" }, first.ResponseObject.Concat(second.ResponseObject).Select(a => a.Id));

                // Offline, page 2 of size 2 holds one asset, while Count still reports the local
                // total of three.
                var offline = await search.OfflineSearchAssetsAsync("knee", 2, 2, ViewType.SearchResults);
                Assert.Equal(3, offline.Count);
                Assert.Single(offline.ResponseObject);
            }
        }

        [Fact]
        public void SettingsHandsAccountDetailsAndContactToOtherAppsAndUpdatesTheContent()
        {
            using (var app = signedIn.Start(Home))
            {
                app.Driver.Menu("nav_settings");
                // The account details row shows the signed-in user's email address.
                Assert.Equal("jane.miller@example.com", app.Driver.Find<TextView>("fragment_settings_account_details").Text);

                app.Driver.Tap("fragment_settings_click_account_details");
                // Confirming the dialog opens the account page with an ActionView intent.
                app.Driver.Dialog("ok");
                var browse = app.LastExternalIntent();
                Assert.Equal(Intent.ActionView, browse.Action);
                // The URL carries the current authentication token and the account path after the
                // site domain resource.
                Assert.Equal(app.Text("WebSiteDomain") + "account/authenticate?token=" + Settings.AuthenticationToken + "&go=/account", browse.Data.ToString());

                app.Driver.Tap("fragment_settings_click_contact");
                // Contact sends an ActionSend email intent with the support address and the
                // subject resource.
                var email = app.LastExternalIntent();
                Assert.Equal(Intent.ActionSend, email.Action);
                Assert.Equal(new[] { "support@example.com" }, email.GetStringArrayExtra(Intent.ExtraEmail));
                Assert.Equal(app.Text("CONTACT_SUBJECT"), email.GetStringExtra(Intent.ExtraSubject));

                var built = Settings.ContentBuildDate;
                // Update content runs the build at once; a later build date, the completion toast
                // and a return to MainActivity show that it finished.
                app.Driver.Tap("fragment_settings_click_update_content");
                Assert.Equal(app.Text("content_update_complete_message"), app.LastToast());
                Assert.True(Settings.ContentBuildDate > built);
                Assert.Equal("MainActivity", app.Driver.ActivityName);

                // Offline these settings only say that they need a connection.
                int intents;
                // The intents are counted under the device's lock before going offline, to show
                // that none is sent.
                lock (app.Device.ExternalIntents)
                    intents = app.Device.ExternalIntents.Count;
                CrossConnectivity.Current.SetConnected(false);
                try
                {
                    // Only the tap happens offline; connectivity is back before the asserts, which
                    // read the dialog already shown.
                    app.Driver.Tap("fragment_settings_click_contact");
                }
                finally
                {
                    CrossConnectivity.Current.SetConnected(true);
                }
                Assert.Equal(app.Text("settings_network_connection_required_sc_Message"), ((AlertDialog)app.Driver.TopDialog).Message);
                lock (app.Device.ExternalIntents)
                    Assert.Equal(intents, app.Device.ExternalIntents.Count);
            }
        }

        [Fact]
        public void PrivacySwitchIsKeptAndTurnsAnalyticsOffAndOn()
        {
            using (var app = signedIn.Start(Home))
            {
                // The app's analytics instance, whose opt-out flag must follow the switch.
                var analytics = Android.Gms.Analytics.GoogleAnalytics.GetInstance(app.Device.Application);
                app.Driver.Menu("nav_settings");
                app.Driver.Tap("fragment_settings_click_privacy");
                // The switch starts on, matching tracking allowed.
                Assert.True(app.Driver.Find<ToggleButton>("button1").Checked);

                app.Driver.Tap("button1");
                Assert.False(Settings.AllowTraking);
                // Turning the switch off stores the setting and opts the app out of analytics at
                // once.
                Assert.True(analytics.AppOptOut);

                app.Driver.Back();
                app.Driver.Tap("fragment_settings_click_privacy");
                // Reopening shows the stored off state, and turning the switch on again reverses
                // both.
                Assert.False(app.Driver.Find<ToggleButton>("button1").Checked);
                app.Driver.Tap("button1");
                Assert.True(Settings.AllowTraking);
                Assert.False(analytics.AppOptOut);
            }
        }

        [Fact]
        public async Task VideoQualityChoiceIsStoredAndTheNextBuildAsksForThatRendition()
        {
            using (var app = signedIn.Start(Home))
            {
                app.Driver.Menu("nav_settings");
                // Low is the quality shown at the start.
                Assert.Equal("Low", app.Driver.Find<TextView>("fragment_settings_video_quality").Text);
                app.Driver.Tap("fragment_settings_click_video_quality");
                Assert.Equal(new[] { "High definition", "High", "Medium", "Low" }, app.Texts("android:text1"));
                var list = app.Driver.Find<ListView>("android:list");
                // ListView positions are zero-based, so position 3 is the fourth entry, Low.
                Assert.True(list.IsItemChecked(3));

                // The current quality again changes nothing.
                app.Driver.Tap("android:text1#4");
                // Tapping the quality already chosen opens no warning dialog.
                Assert.Null(app.Driver.TopDialog);

                // The #n suffix counts from one, so #2 is High, a change, and the warning appears.
                app.Driver.Tap("android:text1#2");
                Assert.Equal(app.Text("surgeon_settings_VideoQuality_SelectionWarning"), ((AlertDialog)app.Driver.TopDialog).Message);
                app.Driver.Dialog("ok");
                // Confirming stores High's rendition name and checks its row, position 1.
                Assert.Equal("h264-high-540", Settings.VideoQuality);
                Assert.True(list.IsItemChecked(1));
                // The choice triggers a content rebuild, shown by its completion toast.
                Assert.Equal(app.Text("content_update_complete_message"), app.LastToast());
                var video = await new Repository().GetAssetByIdAsync("1001");
                // The rebuilt asset's download URL now asks for the chosen rendition.
                Assert.EndsWith("&rendition=h264-high-540", video.DownloadUrl);

                app.Driver.Back();
                // Back on the settings screen, the row shows the new quality's label.
                Assert.Equal("High", app.Driver.Find<TextView>("fragment_settings_video_quality").Text);
            }
        }
    }
}
