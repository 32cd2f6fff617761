/*
 * Makes sure the local content server runs once for the whole test process, shared by every test
 * class that calls EnsureStarted. It first probes the settings file URL and reuses any server that
 * already answers. Otherwise it launches the server's built DLL under dotnet from the repository's
 * stubs folder, for the same build configuration as the tests, and polls until the server answers.
 * The server process and its children are killed when the test process exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace SurgeonApp.Tests
{
    /// <summary>
    /// Starts the content server replacement (stubs/Server, built beside the tests) on the port the
    /// app's settings name, once per test run, unless one already answers there.
    /// </summary>
    public static class ContentServerFixture
    {
        public const string Url = "http://127.0.0.1:5080";
        static readonly object gate = new object();
        static Process process;

        public static void EnsureStarted()
        {
            // The lock keeps test classes that run in parallel from starting two servers on the
            // same port.
            lock (gate)
            {
                if (process != null || Answers())
                    return;
                // The configuration folder is taken from the tests' own output path, so a Debug
                // test run starts the Debug server build.
                var dll = Path.Combine(RepositoryRoot(), "stubs", "Server", "bin", Configuration(), "net10.0", "ContentServer.dll");
                process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url}")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                });
                // Output and error are redirected and drained by empty handlers, so the server
                // never blocks writing to a full pipe.
                process.OutputDataReceived += (s, e) => { };
                process.ErrorDataReceived += (s, e) => { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { process.Kill(true); } catch (InvalidOperationException) { } };
                // Up to 100 probes, 200 ms apart, each with its own 2-second timeout.
                for (var i = 0; i < 100 && !Answers(); i++)
                    Thread.Sleep(200);
                if (!Answers())
                    throw new InvalidOperationException($"The content server did not start from {dll}");
            }
        }

        static bool Answers()
        {
            try
            {
                // .Result wraps a refused connection or a timeout in AggregateException, which the
                // catch turns into false; an HTTP error status also gives false, without throwing.
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
                    return client.GetAsync(Url + "/s3/surgeonapp/settings.plist").Result.IsSuccessStatusCode;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        public static string RepositoryRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the output folder to the first folder that holds the solution file.
            while (!File.Exists(Path.Combine(dir.FullName, "SurgeonApp.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>
        /// For a base directory such as …/bin/Debug/net10.0/ the parent's name is Debug.
        /// </summary>
        static string Configuration() => new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
    }
}
