/*
 * Start-up tests that launch the app on the fresh HOME from TestHome and check its first screen:
 * the welcome screen when nobody has signed in, and the main screen again after signing in and
 * relaunching.
 */
using Xunit;

namespace SurgeonApp.Tests
{
    public class StartTests : TestHome
    {
        [Fact]
        public void SignedOutLaunchShowsTheWelcomeScreen()
        {
            using (var app = AppHost.Start())
            {
                app.Launch();

                Assert.Equal("UnAuthorizedActivity", app.Driver.ActivityName);
                Assert.NotNull(app.Driver.Find("signIn"));
                Assert.NotNull(app.Driver.Find("createAccount"));
            }
        }

        [Fact]
        public void SignedInWithValidContentLaunchShowsTheMainScreen()
        {
            // Signing in needs the content server, as SignedInDevice shows, so it is started
            // before the app.
            ContentServerFixture.EnsureStarted();
            using (var app = AppHost.Start())
            {
                app.Launch();
                SignedInApp.SignIn(app.Driver);
                Assert.Equal("MainActivity", app.Driver.ActivityName);

                app.Restart();
                app.Launch();

                Assert.Equal("MainActivity", app.Driver.ActivityName);
            }
        }
    }
}
