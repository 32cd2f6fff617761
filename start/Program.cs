using System;
using System.IO;
using System.Linq;
using Android.Host;

namespace Start
{
    /// <summary>
    /// Does the host's part: starts the Android host stand-in with the app installed, launches the
    /// launcher activity and prints the screen; then reads typed actions from standard input, one
    /// a line (tap ID, type ID TEXT, dialog BUTTON, menu ID, back; and what the host delivers: link
    /// URL, job TAG, broadcast ACTION, page SCRIPT), printing the screen after each, until the
    /// input ends. The app's data goes under ~/.surgeonapp-device, or --data FOLDER.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".surgeonapp-device");
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = Path.GetFullPath(args[++i]);
                else
                {
                    Console.Error.WriteLine("usage: Start [--data FOLDER]");
                    return 2;
                }
            }

            var device = new Device { DataRoot = data };
            device.Install(typeof(SurgeonApp.Droid.Resource), AppContext.BaseDirectory);
            device.Boot();
            var driver = new Driver(device);

            Do(driver, driver.Launch);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                    continue;
                Console.WriteLine("> " + line.Trim());
                Do(driver, () => driver.Perform(line));
            }
            device.WaitUntilIdle(TimeSpan.FromSeconds(10));
            device.Shutdown();
            return 0;
        }

        static void Do(Driver driver, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
                // Where the app failed: the top of the crash's stack.
                if (e is AppCrashedException && e.InnerException?.StackTrace != null)
                {
                    foreach (var frame in e.InnerException.StackTrace.Split('\n').Take(3))
                        Console.WriteLine("!  " + frame.Trim());
                }
            }
            Console.WriteLine(driver.Screen());
        }
    }
}
