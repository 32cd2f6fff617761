using System;
using System.IO;

namespace SurgeonApp.Tests
{
    /// <summary>
    /// jmiller signed in through the screens, the terms accepted and the content built, once for a
    /// test class: the device's files and the settings file are kept, and a test that starts signed
    /// in gets a copy of them on its fresh device and HOME.
    /// </summary>
    public sealed class SignedInDevice : IDisposable
    {
        readonly string kept = Path.Combine(Path.GetTempPath(), "surgeonapp-tests", "signed-in-" + Guid.NewGuid().ToString("N"));

        public SignedInDevice()
        {
            ContentServerFixture.EnsureStarted();
            var home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", Directory.CreateDirectory(Path.Combine(kept, "home")).FullName);
            try
            {
                using (var app = AppHost.Start())
                {
                    app.Launch();
                    SignedInApp.SignIn(app.Driver);
                    if (app.Driver.ActivityName != "MainActivity")
                        throw new InvalidOperationException("Signing in did not reach the main screen:\n" + app.Driver.Screen());
                }
                Copy(AppHost.DataFolder, Path.Combine(kept, "device"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }

        /// <summary>Puts the kept files in place, on a device that is booted and not launched yet.</summary>
        public void CopyTo(string home)
        {
            Copy(Path.Combine(kept, "device"), AppHost.DataFolder);
            Copy(Path.Combine(kept, "home"), home);
        }

        /// <summary>The app launched on a fresh device with a copy of the kept files, at the main screen.</summary>
        public AppHost Start(string home)
        {
            var app = AppHost.Start();
            CopyTo(home);
            app.Launch();
            if (app.Driver.ActivityName != "MainActivity")
                throw new InvalidOperationException("The signed-in app did not open at the main screen:\n" + app.Driver.Screen());
            return app;
        }

        public void Dispose()
        {
            try { Directory.Delete(kept, true); } catch (IOException) { }
        }

        static void Copy(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }
}
