/*
 * Each test starts the app through AppHost, either signed out with AppHost.Start or already signed
 * in from the SignedInDevice fixture with signedIn.Start(Home). It drives screens by view id
 * through app.Driver, then checks the current activity name, dialogs, toasts, Settings values,
 * scheduled jobs and files on disk. Sign-in flows share the SignIn helper, and each test answers
 * the terms dialog that follows with "ok" or "cancel". Connectivity is one static switch shared by
 * all tests, so every test that goes offline turns it back on in a finally block. The three
 * helpers at the end read recurring job tags, the top dialog's message and the content database
 * path.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Webkit;
using CommonServiceLocator;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using Plugin.Connectivity;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Services;
using Xunit;

namespace SurgeonApp.Tests
{
    /// <summary>
    /// The account jobs, driven on the stand-in host against the content server replacement:
    /// welcome, sign in, terms, content update, consent, forgot password, logout, and the
    /// background jobs and receivers that schedule, check the user and sign out.
    /// </summary>
    public class AccountJobTests : TestHome, IClassFixture<SignedInDevice>
    {
        /// <summary>
        /// xUnit creates this fixture once for the class and passes the same instance to every
        /// test, so its signed-in state is shared between tests.
        /// </summary>
        readonly SignedInDevice signedIn;

        public AccountJobTests(SignedInDevice signedIn)
        {
            this.signedIn = signedIn;
        }

        [Fact]
        public void WelcomeOpensSignInAndHandsCreateAccountToTheBrowser()
        {
            using (var app = AppHost.Start())
            {
                app.Launch();

                // Tapping create account opens a dialog, and confirming it sends an ACTION_VIEW
                // intent out of the app, with a URL made of the production API base text followed
                // by the account path.
                app.Driver.Tap("createAccount");
                app.Driver.Dialog("ok");
                Assert.Equal(app.Text("ApiBaseUrl_Prod") + "account/create-account", app.LastExternalIntent().Data.ToString());
                Assert.Equal(Intent.ActionView, app.LastExternalIntent().Action);

                // The welcome screen is still showing, because the external intent did not replace
                // it, so the same screen's sign-in button opens the login activity.
                app.Driver.Tap("signIn");
                Assert.Equal("LoginActivity", app.Driver.ActivityName);
            }
        }

        [Fact]
        public void WelcomeOfflineSaysAConnectionIsRequired()
        {
            using (var app = AppHost.Start())
            {
                app.Launch();
                // Connectivity goes off only after Launch, so the welcome screen has already
                // loaded, and only the sign-in tap sees the offline state.
                CrossConnectivity.Current.SetConnected(false);
                try
                {
                    app.Driver.Tap("signIn");
                }
                finally
                {
                    CrossConnectivity.Current.SetConnected(true);
                }

                // Offline, the app stays on the welcome activity and shows the no-connection
                // dialog instead of opening the login screen.
                Assert.Equal("UnAuthorizedActivity", app.Driver.ActivityName);
                Assert.Equal(app.Text("ErrorMessage_NoInternetConnection"), DialogMessage(app));
            }
        }

        [Fact]
        public void SignInWithTermsAcceptedBuildsTheContentAndOpensMain()
        {
            using (var app = AppHost.Start())
            {
                // Once the server accepts the credentials, the terms dialog appears on top of the
                // welcome activity, and its positive button text identifies it.
                SignIn(app, "jmiller", "scalpel-2024");
                Assert.Equal("UnAuthorizedActivity", app.Driver.ActivityName);
                Assert.Equal(app.Text("TermsConditionsButton_Agree"), ((AlertDialog)app.Driver.TopDialog).Buttons[AlertDialog.ButtonPositive].Text);

                // Pressing the positive button accepts the terms, after which the content is
                // downloaded and built before the main activity opens.
                app.Driver.Dialog("ok");

                Assert.Equal("MainActivity", app.Driver.ActivityName);
                Assert.Equal("jane.miller@example.com", Settings.User.email);
                // The view model is built with null arguments only to read IsContentValid from the
                // freshly built content.
                Assert.True(new StartPageViewModel(null, null).IsContentValid);
                // Result blocks until the query finishes; three is the specialty count the content
                // server returns.
                Assert.Equal(3, new Repository().GetSpecialtiesAsync().Result.Count);
                // The welcome screen scheduled the background jobs once the update was done.
                Assert.Equal(new[] { CheckUserJobService.TAG, ContentUpdateJobService.TAG, UpdateCurrentFeatureJobService.TAG }, ScheduledJobs(app));
            }
        }

        [Fact]
        public void SignInIsRefusedForMissingOrWrongCredentialsAndForAUserWithoutGroups()
        {
            using (var app = AppHost.Start())
            {
                app.Launch();
                // The first tap on the welcome screen opens the login screen, and the next tap
                // with the same id submits its empty form.
                app.Driver.Tap("signIn");

                // Empty fields are refused by the screen itself: no request, no dialog.
                app.Driver.Tap("signIn");
                Assert.Equal(app.Text("ErrorMessage_Required"), app.Driver.Find<TextInputLayout>("textInputLayout1").Error);
                Assert.Equal(app.Text("ErrorMessage_Required"), app.Driver.Find<TextInputLayout>("passwordTextInputLayout").Error);
                Assert.Null(app.Driver.TopDialog);

                // Blank text passes the screen but is refused before any request.
                app.Driver.Type("txtEmail", "   ");
                // A whitespace-only email fills the field, so the screen's required check passes,
                // but the blank name is still refused.
                app.Driver.Type("txtPassword", "scalpel-2024");
                app.Driver.Tap("signIn");
                Assert.Equal(app.Text("PROVIDE_USERNAME_PASSWORD"), DialogMessage(app));
                app.Driver.Dialog("ok");

                app.Driver.Type("txtEmail", "jmiller");
                app.Driver.Type("txtPassword", "wrong-password");
                app.Driver.Tap("signIn");
                // A wrong password is rejected by the server with the invalid-grant message, and
                // the password field is then emptied, as the next assert checks.
                Assert.Equal(app.Text("INVALID_GRANT"), DialogMessage(app));
                app.Driver.Dialog("ok");
                Assert.Equal(string.Empty, app.Driver.Find<Android.Widget.EditText>("txtPassword").Text);

                // This account accepts its credentials but has no user groups, and the sign-in is
                // refused for that reason alone.
                app.Driver.Type("txtEmail", "kdiaz");
                app.Driver.Type("txtPassword", "clamp-2024");
                app.Driver.Tap("signIn");
                Assert.Equal(app.Text("INVALID_USER_GROUPS"), DialogMessage(app));

                // After all four refusals the login screen is still open and no session was kept.
                Assert.Equal("LoginActivity", app.Driver.ActivityName);
                Assert.False(ManagerBase<AccountManager>.Shared.IsLoggedIn());
            }
        }

        [Fact]
        public void DecliningTheTermsSignsOut()
        {
            using (var app = AppHost.Start())
            {
                SignIn(app, "jmiller", "scalpel-2024");

                // Cancel declines the terms, which signs the user out, returns to the welcome
                // screen and leaves no dialog open.
                app.Driver.Dialog("cancel");

                Assert.Equal("UnAuthorizedActivity", app.Driver.ActivityName);
                Assert.Null(app.Driver.TopDialog);
                Assert.False(ManagerBase<AccountManager>.Shared.IsLoggedIn());
                Assert.Null(Settings.User);
            }
        }

        [Fact]
        public void UpdateContentInSettingsBuildsTheContentAgain()
        {
            // The fixture host starts on the main screen with content already built.
            using (var app = signedIn.Start(Home))
            {
                // The earlier build date is kept so that the later comparison shows a new build
                // happened; a null date would make the comparison false.
                var built = Settings.ContentBuildDate;

                app.Driver.Menu("nav_settings");
                app.Driver.Tap("fragment_settings_click_update_content");

                Assert.Equal("MainActivity", app.Driver.ActivityName);
                Assert.True(Settings.ContentBuildDate > built);
                Assert.Contains(app.Device.Toasts, t => t.Text == app.Text("content_update_complete_message"));
                Assert.Equal(3, new Repository().GetSpecialtiesAsync().Result.Count);
            }

            // An update that fails (the server no longer takes the token) says so and keeps the content.
            using (var app = signedIn.Start(Home))
            {
                var built = Settings.ContentBuildDate;
                // The server refuses this token, so the update fails partway, showing the error
                // toast and leaving the build date unchanged.
                Settings.AuthenticationToken = "revoked";
                app.Driver.Menu("nav_settings");
                app.Driver.Tap("fragment_settings_click_update_content");
                Assert.Equal(app.Text("content_update_error_message"), app.LastToast());
                Assert.Equal(built, Settings.ContentBuildDate);
            }
        }

        [Fact]
        public void ConsentCompletedByThePageLetsTheUserIn()
        {
            using (var app = AppHost.Start())
            {
                // This account is asked for a consent form after accepting the terms.
                SignIn(app, "lpatel", "forceps-2024");
                app.Driver.Dialog("ok");

                Assert.Equal("ConsentActivity", app.Driver.ActivityName);
                var page = app.Driver.Find<WebView>("webView");
                // The consent URL is read now because completing the gate clears
                // Settings.ConsentFormUrl.
                var consentUrl = Settings.ConsentFormUrl;
                // The page loads from the content server's own address, not from the production
                // base URL.
                Assert.Equal(ContentServerFixture.Url + "/web/consent-form", page.Url);

                // The page sends its form (a page of the same site, kept in the web view) and
                // the next page tells the app the gate is passed.
                app.Driver.RunPageScript($"location.href = '{consentUrl}/done'");
                // The navigation to a page of the same site stays inside the web view, so the page
                // URL changes instead of an intent being sent.
                Assert.Equal(consentUrl + "/done", page.Url);
                // The page calls the Android script interface with a JSON success result, which
                // completes the gate and opens the main screen.
                app.Driver.RunPageScript("Android.loginGateCompleted('{\"success\":true}')");

                Assert.Equal("MainActivity", app.Driver.ActivityName);
                Assert.Equal(string.Empty, Settings.ConsentFormUrl);
                Assert.True(ManagerBase<AccountManager>.Shared.IsLoggedIn());
            }
        }

        [Fact]
        public void ClosingTheConsentPageSignsOut()
        {
            using (var app = AppHost.Start())
            {
                SignIn(app, "lpatel", "forceps-2024");
                app.Driver.Dialog("ok");
                Assert.Equal("ConsentActivity", app.Driver.ActivityName);

                // Closing the consent page without completing it signs the user out and deletes
                // the content database.
                app.Driver.Tap("CloseButton");

                Assert.Equal("UnAuthorizedActivity", app.Driver.ActivityName);
                Assert.False(ManagerBase<AccountManager>.Shared.IsLoggedIn());
                Assert.False(File.Exists(ContentDatabasePath()));
            }
        }

        [Fact]
        public void ForgotPasswordSendsTheMailAndRefusesAnEmptyOrUnknownName()
        {
            using (var app = AppHost.Start())
            {
                app.Launch();
                app.Driver.Tap("signIn");
                app.Driver.Tap("forgotPassword");
                Assert.Equal("ForgotPasswordActivity", app.Driver.ActivityName);

                // An empty field is refused with a toast, and no request is sent.
                app.Driver.Tap("forgot_password_reset_button");
                Assert.Equal(app.Text("PLEASE_FILL_OUT_USERNAME_OR_EMAIL"), app.LastToast());

                app.Driver.Type("forgot_password_input_field", "nobody@example.com");
                app.Driver.Tap("forgot_password_reset_button");
                // An unknown address gets the generic error toast rather than a message of its
                // own.
                Assert.Equal(app.Text("GENERIC_ERROR"), app.LastToast());

                app.Driver.Type("forgot_password_input_field", "jane.miller@example.com");
                app.Driver.Tap("forgot_password_reset_button");
                Assert.Equal(app.Text("FORGOT_PASSWORD_SUCCESS"), app.LastToast());

                // Opened again, the screen starts empty.
                app.Driver.Back();
                // Back returns to the login screen, and reopening the screen shows the input field
                // empty again.
                app.Driver.Tap("forgotPassword");
                Assert.Equal(string.Empty, app.Driver.Find<Android.Widget.EditText>("forgot_password_input_field").Text);
            }
        }

        [Fact]
        public async Task LogoutRemovesTheUsersDataAndKeepsTheDownloads()
        {
            using (var app = signedIn.Start(Home))
            {
                // A recent search is added so the test can show that logout clears the user's
                // searches.
                await ManagerBase<SearchManager>.Shared.AddRecentSearch(new RecentSearch { Id = "1", Text1 = "knee" });
                // RunContinuationsAsynchronously keeps the awaiting test code from running inline
                // on the thread that raises the status event.
                var downloaded = new TaskCompletionSource<DownloadStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
                ManagerBase<SurgeonApp.Common.Managers.NotificationManager>.Shared.AssetDownloadStatusChanged += (s, e) =>
                {
                    // Only asset 1004 counts, and progress reports are ignored; the first final
                    // status completes the task, and TrySetResult ignores any later one.
                    if (e.Id == "1004" && e.DownloadStatus != DownloadStatus.Downloading)
                        downloaded.TrySetResult(e.DownloadStatus);
                };
                await ManagerBase<DownloadManager>.Shared.DownloadAssetAsync(await new Repository().GetAssetByIdAsync("1004"), ViewType.Browse);
                // WaitAsync throws a TimeoutException if no final status arrives within thirty
                // seconds.
                Assert.Equal(DownloadStatus.Downloaded, await downloaded.Task.WaitAsync(TimeSpan.FromSeconds(30)));
                // Downloaded files are found by any path under the data folder that contains the
                // asset id, and they are checked again after logout.
                var downloads = Directory.GetFiles(AppHost.DataFolder, "*", SearchOption.AllDirectories).Where(f => f.Contains("1004")).ToList();
                Assert.NotEmpty(downloads);
                // The settings plist path is the device's xml folder joined directly to the
                // constant file name.
                var plist = ServiceLocator.Current.GetInstance<IDevice>().LocationForType("xml") + SurgeonApp.Common.Constants.Strings.SETTINGS_PLIST_FILENAME;
                Assert.True(File.Exists(plist));

                app.Driver.Menu("nav_settings");
                app.Driver.Tap("fragment_settings_button_logout");

                Assert.Equal("UnAuthorizedActivity", app.Driver.ActivityName);
                Assert.False(File.Exists(ContentDatabasePath()));
                Assert.False(File.Exists(plist));
                // An empty search text with a limit of ten returns every stored recent search, and
                // logout should leave none.
                Assert.Empty((await ManagerBase<SearchManager>.Shared.GetRecentSearch("", 10)).ResponseObject);
                Assert.False(ManagerBase<AccountManager>.Shared.IsLoggedIn());
                Assert.Null(Settings.User);
                Assert.Null(Settings.ContentBuildDate);
                // Each downloaded file still exists, so logout removes the account data but not
                // the downloads.
                Assert.All(downloads, f => Assert.True(File.Exists(f)));
            }
        }

        [Fact]
        public void UserCheckKeepsAnActiveUserAndRefreshesTheUser()
        {
            using (var app = signedIn.Start(Home))
            {
                // The fixture host has never synced the user, so a non-null value afterwards can
                // only come from the job.
                Assert.Null(Settings.LastUserSync);
                // Scheduling goes through app.Device.Run with the device's Application as the
                // context, and RunJob then runs the job by tag.
                app.Device.Run(() => CheckUserJobService.Schedule(app.Device.Application));

                app.Driver.RunJob(CheckUserJobService.TAG);

                Assert.NotNull(Settings.LastUserSync);
                // The user record is refreshed from the server during the check.
                Assert.Equal("u1001", Settings.User.id);
                Assert.Equal("MainActivity", app.Driver.ActivityName);
                Assert.True(ManagerBase<AccountManager>.Shared.IsLoggedIn());
            }
        }

        [Fact]
        public void UserCheckSignsOutARefusedUserAndTellsWhy()
        {
            using (var app = AppHost.Start())
            {
                // This account can sign in, but the server refuses it during the later user check.
                SignIn(app, "rchen", "suture-2024");
                app.Driver.Dialog("ok");
                Assert.Equal("MainActivity", app.Driver.ActivityName);

                app.Driver.RunJob(CheckUserJobService.TAG);

                Assert.Equal("UnAuthorizedActivity", app.Driver.ActivityName);
                Assert.Equal(app.Text("InvalidUsernameErrorText"), DialogMessage(app));
                Assert.False(ManagerBase<AccountManager>.Shared.IsLoggedIn());
                Assert.False(File.Exists(ContentDatabasePath()));
                // Signing out cancels every recurring job.
                Assert.Empty(ScheduledJobs(app));
            }
        }

        [Fact]
        public void BootSchedulesTheJobsOnlyForASignedInUser()
        {
            using (var app = AppHost.Start())
            {
                // A boot broadcast while signed out schedules nothing.
                app.Driver.Broadcast(Intent.ActionBootCompleted);
                Assert.Empty(ScheduledJobs(app));
            }

            using (var app = signedIn.Start(Home))
            {
                app.Driver.Broadcast(Intent.ActionBootCompleted);

                Assert.Equal(new[] { CheckUserJobService.TAG, ContentUpdateJobService.TAG, UpdateCurrentFeatureJobService.TAG }, ScheduledJobs(app));
                var check = app.Device.Jobs.Single(j => j.Tag == CheckUserJobService.TAG);
                // The check window opens at 11 × 3600 = 39600 seconds and closes at 12 × 3600 =
                // 43200 seconds.
                Assert.Equal((11 * 3600, 12 * 3600), (check.Trigger.WindowStart, check.Trigger.WindowEnd));
            }
        }

        [Fact]
        public void PackageUpdateRebuildsTheContentOnlineAndRunsTheUpdateScriptOffline()
        {
            using (var app = signedIn.Start(Home))
            {
                var built = Settings.ContentBuildDate;

                // The package-replaced action is broadcast as a literal string.
                app.Driver.Broadcast("android.intent.action.MY_PACKAGE_REPLACED");

                Assert.True(Settings.ContentBuildDate > built);
                Assert.Equal(new[] { CheckUserJobService.TAG, ContentUpdateJobService.TAG, UpdateCurrentFeatureJobService.TAG }, ScheduledJobs(app));
            }

            using (var app = signedIn.Start(Home))
            {
                var built = Settings.ContentBuildDate;
                // When the package is replaced offline, the content is not rebuilt, and the update
                // script runs instead.
                CrossConnectivity.Current.SetConnected(false);
                try
                {
                    app.Driver.Broadcast("android.intent.action.MY_PACKAGE_REPLACED");
                }
                finally
                {
                    CrossConnectivity.Current.SetConnected(true);
                }

                Assert.Equal(built, Settings.ContentBuildDate);
                // The setting keyed by ContentBuildVersion is read with a default of false, so
                // true shows that the offline path set it.
                Assert.True(Settings.CustomSetting(Settings.ContentBuildVersion, false));
            }
        }

        /// <summary>Launches the app signed out, opens the sign-in screen and signs in with these credentials.</summary>
        internal static void SignIn(AppHost app, string user, string password)
        {
            // The login screen's submit button has the same id as the welcome screen's button, so
            // the second tap submits the typed credentials.
            app.Launch();
            app.Driver.Tap("signIn");
            app.Driver.Type("txtEmail", user);
            app.Driver.Type("txtPassword", password);
            app.Driver.Tap("signIn");
        }

        /// <summary>
        /// Only recurring jobs count, and their tags are sorted so that comparisons against the
        /// expected arrays do not depend on scheduling order; the lock is taken on the list object
        /// itself.
        /// </summary>
        static string[] ScheduledJobs(AppHost app)
        {
            lock (app.Device.Jobs)
                return app.Device.Jobs.Where(j => j.Recurring).Select(j => j.Tag).OrderBy(t => t).ToArray();
        }


        /// <summary>
        /// Returns null when no dialog is open, and the cast throws if the top dialog is not an
        /// AlertDialog.
        /// </summary>
        static string DialogMessage(AppHost app) => ((AlertDialog)app.Driver.TopDialog)?.Message;


        /// <summary>
        /// The database folder path and the database name are concatenated as they are, with no
        /// separator added.
        /// </summary>
        static string ContentDatabasePath() => ServiceLocator.Current.GetInstance<ISQLite>().GetPath() + DatabaseNames.DATABASE_NAME;
    }
}
