using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SurgeonApp.Tests
{
    /// <summary>
    /// Gives each test a fresh HOME folder, so the settings file and the databases the app keeps
    /// there start empty.
    /// </summary>
    public abstract class TestHome : IDisposable
    {
        protected readonly string Home = Path.Combine(Path.GetTempPath(), "surgeonapp-tests", Guid.NewGuid().ToString("N"));

        protected TestHome()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        public virtual void Dispose()
        {
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
