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
            ContentServerFixture.EnsureStarted();
            using (var app = AppHost.Start())
            {
                app.Launch();
                app.Driver.Tap("signIn");
                app.Driver.Type("txtEmail", "jmiller");
                app.Driver.Type("txtPassword", "scalpel-2024");
                app.Driver.Tap("signIn");
                // The terms dialog; accepting it runs the content update, which opens the main screen.
                app.Driver.Dialog("ok");
                Assert.Equal("MainActivity", app.Driver.ActivityName);

                app.Restart();
                app.Launch();

                Assert.Equal("MainActivity", app.Driver.ActivityName);
            }
        }
    }
}
