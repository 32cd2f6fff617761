// A stand-in of the Android host for running the app on a plain .NET machine: Android.OS and
// Android.Runtime (bundles, the UI thread's looper and handlers, AsyncTask, build facts, disk
// statistics), replacing Xamarin.Android's Mono.Android. Only the members the app calls are here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Android.Runtime
{
    /// <summary>Marks a parameter whose enum came from a Java int; nothing to do here.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Names a type or member on the Java side; nothing to do here.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
            : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    /// <summary>The app's Resource ids are its own constants here; there is nothing to update.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public interface IParcelable
    {
    }

    /// <summary>A typed key/value store handed between activities, fragments and jobs.</summary>
    public class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle source)
        {
            if (source != null)
                PutAll(source);
        }

        public ICollection<string> KeySet() => values.Keys.ToList();
        public bool ContainsKey(string key) => key != null && values.ContainsKey(key);
        public bool IsEmpty => values.Count == 0;
        public int Size() => values.Count;
        public void Remove(string key) => values.Remove(key);
        public void Clear() => values.Clear();

        public void PutAll(Bundle other)
        {
            foreach (var pair in other.values)
                values[pair.Key] = pair.Value;
        }

        /// <summary>The value under the key as a host object (plain values are boxed).</summary>
        public Java.Lang.Object Get(string key) => Box(Raw(key));

        internal object Raw(string key) => key != null && values.TryGetValue(key, out var value) ? value : null;

        internal void PutRaw(string key, object value) => values[key] = value;

        internal static Java.Lang.Object Box(object value)
        {
            switch (value)
            {
                case null: return null;
                case Java.Lang.Object o: return o;
                case string s: return new Java.Lang.String(s);
                case bool b: return b;
                case int i: return i;
                case long l: return l;
                case double d: return d;
                default: return new Boxed(value);
            }
        }

        T Read<T>(string key, T defaultValue) => Raw(key) is T value ? value : defaultValue;

        public void PutString(string key, string value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutLong(string key, long value) => values[key] = value;
        public void PutDouble(string key, double value) => values[key] = value;
        public void PutStringArray(string key, string[] value) => values[key] = value;
        public void PutBundle(string key, Bundle value) => values[key] = value;
        public void PutParcelable(string key, IParcelable value) => values[key] = value;

        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string defaultValue) => Read(key, defaultValue);
        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);
        public long GetLong(string key) => Read(key, 0L);
        public long GetLong(string key, long defaultValue) => Read(key, defaultValue);
        public double GetDouble(string key) => Read(key, 0d);
        public string[] GetStringArray(string key) => Read<string[]>(key, null);
        public Bundle GetBundle(string key) => Read<Bundle>(key, null);
        public IParcelable GetParcelable(string key) => Read<IParcelable>(key, null);

        sealed class Boxed : Java.Lang.Object
        {
            readonly object value;

            public Boxed(object value)
            {
                this.value = value;
            }

            public override string ToString() => Convert.ToString(value);
        }
    }

    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public Handler Target { get; internal set; }
    }

    /// <summary>
    /// A thread's message queue. The host makes the thread that will act as the UI thread call
    /// PrepareMainLooper, then runs the queue with Loop or RunUntilIdle; Handler, RunOnUiThread
    /// and awaits that captured the UI context post to it. The host reads IsIdle and Executed to
    /// tell when the app has nothing left to do on it.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic] static Looper current;
        static Looper main;
        static readonly object mainLock = new object();

        readonly List<Entry> queue = new List<Entry>();
        readonly AutoResetEvent posted = new AutoResetEvent(false);
        long sequence;
        long executed;
        int running;
        bool quitting;

        Looper(Thread thread)
        {
            Thread = thread;
            SynchronizationContext = new LooperSynchronizationContext(this);
        }

        public Thread Thread { get; private set; }
        public SynchronizationContext SynchronizationContext { get; }

        /// <summary>The UI thread's looper; made on first use, bound to a thread by PrepareMainLooper.</summary>
        public static Looper MainLooper
        {
            get
            {
                lock (mainLock)
                    return main ?? (main = new Looper(null));
            }
        }

        public static Looper MyLooper() => current;

        public static void Prepare()
        {
            if (current == null)
                current = new Looper(Thread.CurrentThread);
        }

        /// <summary>Makes the calling thread the UI thread and installs its synchronization context.</summary>
        public static void PrepareMainLooper()
        {
            var looper = MainLooper;
            looper.Thread = Thread.CurrentThread;
            current = looper;
            SynchronizationContext.SetSynchronizationContext(looper.SynchronizationContext);
        }

        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        /// <summary>Messages run so far; it changes whenever the queue does work.</summary>
        public long Executed => Interlocked.Read(ref executed);

        /// <summary>True when no message is running or due.</summary>
        public bool IsIdle
        {
            get
            {
                if (Volatile.Read(ref running) != 0)
                    return false;
                lock (queue)
                {
                    var now = DateTime.UtcNow;
                    return !queue.Exists(e => e.Due <= now);
                }
            }
        }

        internal void Post(Action action, long delayMillis = 0)
        {
            lock (queue)
            {
                queue.Add(new Entry { Due = DateTime.UtcNow.AddMilliseconds(Math.Max(0, delayMillis)), Order = sequence++, Action = action });
            }
            posted.Set();
        }

        internal void RemoveAll(Func<Action, bool> match)
        {
            lock (queue)
                queue.RemoveAll(e => match(e.Action));
        }

        /// <summary>Drops every message left by an earlier run (a new device starts with an empty queue).</summary>
        internal void Reset()
        {
            lock (queue)
                queue.Clear();
        }

        Entry TakeDue()
        {
            lock (queue)
            {
                var now = DateTime.UtcNow;
                Entry next = null;
                foreach (var e in queue)
                {
                    if (e.Due <= now && (next == null || e.Due < next.Due || (e.Due == next.Due && e.Order < next.Order)))
                        next = e;
                }
                if (next != null)
                {
                    queue.Remove(next);
                    Interlocked.Increment(ref running);
                }
                return next;
            }
        }

        /// <summary>
        /// Runs every message that is due now, and those they post, then returns. A message that
        /// throws is handed to Android.Host.Device (on Android it would end the app) and the queue
        /// goes on.
        /// </summary>
        public void RunUntilIdle()
        {
            Entry entry;
            while ((entry = TakeDue()) != null)
                Run(entry);
        }

        /// <summary>Runs messages as they come until Quit is called, or another thread has become this looper's thread.</summary>
        public void Loop()
        {
            quitting = false;
            while (!quitting && IsCurrentThread)
            {
                var entry = TakeDue();
                if (entry != null)
                    Run(entry);
                else
                    posted.WaitOne(20);
            }
        }

        void Run(Entry entry)
        {
            try
            {
                entry.Action();
            }
            catch (Exception e)
            {
                Android.Host.Device.Current.ReportCrash(e);
            }
            finally
            {
                Interlocked.Increment(ref executed);
                Interlocked.Decrement(ref running);
            }
        }

        public void Quit()
        {
            quitting = true;
            posted.Set();
        }

        sealed class Entry
        {
            public DateTime Due;
            public long Order;
            public Action Action;
        }
    }

    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper looper;

        public LooperSynchronizationContext(Looper looper)
        {
            this.looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (looper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                looper.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>Posts work and messages to a looper (the UI thread's by default).</summary>
    public class Handler : Java.Lang.Object
    {
        public Handler()
            : this(Looper.MyLooper() ?? Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            Looper = looper;
        }

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            Looper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Post(action, delayMillis);
            return true;
        }

        public bool SendEmptyMessage(int what) => SendMessage(new Message { What = what });

        public bool SendMessage(Message message)
        {
            message.Target = this;
            Looper.Post(() => DispatchMessage(message));
            return true;
        }

        public void DispatchMessage(Message message) => HandleMessage(message);

        public virtual void HandleMessage(Message msg)
        {
        }
    }

    /// <summary>Java's non-generic AsyncTask base.</summary>
    public abstract class AsyncTask : Java.Lang.Object
    {
        int cancelled;

        public bool IsCancelled => cancelled != 0;

        public bool Cancel(bool mayInterruptIfRunning)
        {
            return Interlocked.Exchange(ref cancelled, 1) == 0;
        }

        protected virtual void OnPreExecute()
        {
        }

        protected virtual void OnPostExecute(Java.Lang.Object result)
        {
        }

        protected virtual void OnCancelled()
        {
        }

        protected static void PostToUiThread(Action action) => Looper.MainLooper.Post(action);
    }

    /// <summary>
    /// OnPreExecute runs on the calling thread, RunInBackground on a pool thread, and
    /// OnPostExecute (or OnCancelled) on the UI thread's looper.
    /// </summary>
    public abstract class AsyncTask<TParams, TProgress, TResult> : AsyncTask
    {
        protected abstract TResult RunInBackground(params TParams[] @params);

        protected virtual void OnPostExecute(TResult result)
        {
        }

        protected virtual void OnProgressUpdate(params TProgress[] values)
        {
        }

        public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
        {
            OnPreExecute();
            // The device counts the task as the app's background work until its result is posted.
            var device = Android.Host.Device.Current;
            device.BackgroundWorkStarted();
            System.Threading.Tasks.Task.Run(() =>
            {
                TResult result = default(TResult);
                System.Exception error = null;
                try
                {
                    result = RunInBackground(@params);
                }
                catch (System.Exception e)
                {
                    error = e;
                }
                PostToUiThread(() =>
                {
                    if (error != null)
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
                    if (IsCancelled)
                        OnCancelled();
                    else
                        OnPostExecute(result);
                });
                device.BackgroundWorkFinished();
            });
            return this;
        }
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr1 = 17,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
    }

    /// <summary>Facts about the device; here, this machine.</summary>
    public static class Build
    {
        public static string Manufacturer => "generic";
        public static string Model => System.Environment.MachineName;

        public static class VERSION
        {
            public static string Release => System.Environment.OSVersion.VersionString;
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public static class Environment
    {
        /// <summary>The root of the device's app data (see Android.Host.Device.DataRoot).</summary>
        public static Java.IO.File DataDirectory => new Java.IO.File(Android.Host.Device.Current.DataRoot);
    }

    /// <summary>Disk statistics of the file system holding a path.</summary>
    public class StatFs : Java.Lang.Object
    {
        const int blockSize = 4096;
        readonly System.IO.DriveInfo drive;

        public StatFs(string path)
        {
            System.IO.Directory.CreateDirectory(path);
            var full = System.IO.Path.GetFullPath(path);
            drive = System.IO.DriveInfo.GetDrives()
                .Where(d => full.StartsWith(d.RootDirectory.FullName, StringComparison.Ordinal))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .First();
        }

        public long BlockSizeLong => blockSize;
        public long BlockCountLong => drive.TotalSize / blockSize;
        public long AvailableBlocksLong => drive.AvailableFreeSpace / blockSize;
        public int BlockSize => blockSize;
        public int BlockCount => (int)Math.Min(int.MaxValue, BlockCountLong);
        public int AvailableBlocks => (int)Math.Min(int.MaxValue, AvailableBlocksLong);
    }
}
