using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Host;
using GalaSoft.MvvmLight.Ioc;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Tests
{
    /// <summary>
    /// Runs the app on the Android host stand-in, as a device would: AppHost.Start() installs the
    /// app (003's Resource ids, its Resources folder and manifest, copied beside the tests) on a
    /// fresh device whose data folder starts empty, boots it (the UI thread and the app's
    /// Application class), and hands out the Driver to launch the app and act on its screens.
    /// The settings file lives in HOME, which TestHome makes fresh for each test.
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        /// <summary>
        /// The device's data folder. It is one folder for the whole test run, its files deleted
        /// at each Start (the folders stay), because the app fixes its folders once per process
        /// (AndroidDevice, SQLiteClient).
        /// </summary>
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "surgeonapp-tests", "device-" + Environment.ProcessId);

        static AppHost()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                try
                {
                    Directory.Delete(DataFolder, true);
                }
                catch (IOException)
                {
                }
            };
        }

        AppHost()
        {
        }

        public Device Device { get; private set; }

        public Driver Driver { get; private set; }

        /// <summary>A booted device with the app installed and its data folder empty; nothing is launched yet.</summary>
        public static AppHost Start()
        {
            Wipe();
            var host = new AppHost();
            host.Boot();
            return host;
        }

        /// <summary>Taps the app's icon in the launcher and waits until the app has settled.</summary>
        public void Launch() => Driver.Launch();

        /// <summary>The app's process ends and a new one boots on the same data, with no activity open.</summary>
        public void Restart()
        {
            EndProcess();
            Boot();
        }

        public void Dispose() => EndProcess();

        /// <summary>The app's string resource with this name.</summary>
        public string Text(string name) => Device.ResourceTable.GetString(Device.ResourceTable.GetId("string", name));

        /// <summary>The texts of the shown views with this id name, in screen order.</summary>
        public System.Collections.Generic.List<string> Texts(string idName)
        {
            var texts = new System.Collections.Generic.List<string>();
            for (var i = 1; ; i++)
            {
                var view = Driver.Find<Android.Widget.TextView>(idName + "#" + i);
                if (view == null)
                    return texts;
                texts.Add(view.Text);
            }
        }

        public string LastToast()
        {
            lock (Device.Toasts)
                return Device.Toasts.LastOrDefault()?.Text;
        }

        public Android.Content.Intent LastExternalIntent()
        {
            lock (Device.ExternalIntents)
                return Device.ExternalIntents.Last();
        }

        void Boot()
        {
            Device = new Device { DataRoot = DataFolder };
            Device.Install(typeof(SurgeonApp.Droid.Resource), AppContext.BaseDirectory);
            Device.Boot();
            Driver = new Driver(Device) { Timeout = TimeSpan.FromSeconds(60) };
        }

        /// <summary>
        /// The app's process ends once it has settled. This test process lives on, and with it the
        /// app's statics, so what a new process would start without is made anew here: open
        /// database connections, the in-memory cache, the handlers that view models and managers
        /// hung on Settings' static events (else a later test that changes a setting would run
        /// them against its own data), the container with its view models, and the managers.
        /// </summary>
        void EndProcess()
        {
            Device.WaitUntilIdle(TimeSpan.FromSeconds(30));
            Device.Shutdown();
            SQLite.SQLiteAsyncConnection.ResetPool();
            // The content database connection (with the downloads database attached) is opened anew.
            typeof(Repository).GetField("__ASYNC_CONNECTION", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Akavache.BlobCache.LocalMachine = new Akavache.InMemoryBlobCache();
            foreach (var settingsEvent in typeof(Settings).GetEvents())
                typeof(Settings).GetField(settingsEvent.Name, BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
            SimpleIoc.Default.Reset();
            new SurgeonApp.Droid.ViewModels.ViewModelLocator();
            var managers = new[] { typeof(Repository), typeof(AssetManager), typeof(SurgeonApp.Droid.Resource) }
                .SelectMany(t => t.Assembly.GetTypes())
                .Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(ManagerBase<>));
            foreach (var manager in managers)
                manager.BaseType.GetProperty("Shared").SetValue(null, Activator.CreateInstance(manager));
        }

        static void Wipe()
        {
            if (!Directory.Exists(DataFolder))
                return;
            foreach (var file in Directory.GetFiles(DataFolder, "*", SearchOption.AllDirectories))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
