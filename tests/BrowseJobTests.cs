using System;
using System.IO;
using Android.Host;
using Lorlatro.Common.Helpers;
using SurgeonApp.Droid.Activities;
using Xunit;

namespace SurgeonApp.Tests
{
    public sealed class SignedInApp : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "surgeonapp-tests", Guid.NewGuid().ToString("N"));

        public SignedInApp()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            ContentServerFixture.EnsureStarted();
            App = AppHost.Start();
            App.Launch();
            App.Driver.Tap("signIn");
            App.Driver.Type("txtEmail", "jmiller");
            App.Driver.Type("txtPassword", "scalpel-2024");
            App.Driver.Tap("signIn");
            App.Driver.Dialog("ok");
        }

        public AppHost App { get; }

        public void Dispose()
        {
            App.Dispose();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }

    public class BrowseJobTests : IClassFixture<SignedInApp>
    {
        readonly AppHost app;
        Driver driver => app.Driver;

        public BrowseJobTests(SignedInApp signedIn)
        {
            Environment.SetEnvironmentVariable("HOME", signedIn.Home);
            app = signedIn.App;
            app.Restart();
            app.Launch();
        }

        [Fact]
        public void Explore()
        {
            var log = new System.Text.StringBuilder();
            log.AppendLine(driver.Screen());
            app.Device.Run(() => ((MainActivity)app.Device.TopActivity).OnViewAllSelected(ViewType.Feature, null, "What's new"));
            driver.Settle();
            driver.Menu("action_filters");
            driver.Settle();
            log.AppendLine(driver.Screen());
            File.WriteAllText("/tmp/explore/out.txt", log.ToString());
            File.WriteAllText("/tmp/explore/out.txt", log.ToString());
        }
    }
}
