// A stand-in of the Android host for running the app on a plain .NET machine: the running device.
// It installs the app (its code, resource ids, Resources folder and manifest), boots one UI
// thread with its message loop, creates the app's Application, launches activities by intent
// and drives their lifecycle and their fragments' (results, ClearTop, SingleTop, SingleTask,
// NoHistory, the Back key), and tells a host when the app has settled: nothing due on the UI
// thread, no AsyncTask, job or HTTP request unfinished and no thread at work for the app, for a
// while. Android.Host is not an Android API.
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Stopwatch = System.Diagnostics.Stopwatch;
using SupportFragment = Android.Support.V4.App.Fragment;
using SupportFragmentActivity = Android.Support.V4.App.FragmentActivity;
using SupportFragmentManager = Android.Support.V4.App.FragmentManager;

namespace Android.Host
{
    public sealed partial class Device
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        readonly List<Firebase.JobDispatcher.Job> runningJobs = new List<Firebase.JobDispatcher.Job>();
        readonly List<Exception> crashes = new List<Exception>();
        readonly List<PendingResult> pendingResults = new List<PendingResult>();
        int backgroundWork;
        int appThreads;
        string applicationLabel;
        Thread uiThread;

        /// <summary>The app's code (the assembly of its Resource class).</summary>
        public Assembly AppAssembly { get; private set; }

        /// <summary>The activity declared with MainLauncher = true.</summary>
        public Type LauncherActivity { get; private set; }

        /// <summary>The activity on top, or null when no activity of the app is open.</summary>
        public Activity TopActivity
        {
            get
            {
                lock (Activities)
                    return Activities.LastOrDefault();
            }
        }

        /// <summary>Exceptions the app let through on the UI thread (on Android each ends the app), oldest first.</summary>
        public IReadOnlyList<Exception> Crashes
        {
            get
            {
                lock (crashes)
                    return crashes.ToList();
            }
        }

        /// <summary>How long the app must stay idle before WaitUntilIdle believes it has settled.</summary>
        public TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(150);

        /// <summary>
        /// Installs the app as a package: the ids of its generated Resource class, the files of
        /// the Resources folder and the manifest (Properties/AndroidManifest.xml or
        /// AndroidManifest.xml) found in the folder, and the launcher from its activities.
        /// </summary>
        public void Install(Type resourceClass, string packageFolder)
        {
            AppAssembly = resourceClass.Assembly;
            ResourceTable.Add(resourceClass);
            ResourceTable.Load(Path.Combine(packageFolder, "Resources"));
            var assets = Path.Combine(packageFolder, "Assets");
            if (Directory.Exists(assets))
                Assets = new Android.Content.Res.AssetManager(assets);
            var manifest = new[] { Path.Combine(packageFolder, "Properties", "AndroidManifest.xml"), Path.Combine(packageFolder, "AndroidManifest.xml") }.FirstOrDefault(File.Exists);
            if (manifest != null)
                ReadManifest(manifest);
            LauncherActivity = AppTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<ActivityAttribute>(false).Any(a => a.MainLauncher));
        }

        void ReadManifest(string file)
        {
            var root = XDocument.Load(file).Root;
            PackageName = (string)root.Attribute("package") ?? PackageName;
            applicationLabel = (string)root.Element("application")?.Attribute(android + "label");
            PackageManager.VersionName = (string)root.Attribute(android + "versionName");
            if (int.TryParse((string)root.Attribute(android + "versionCode"), out var code))
                PackageManager.VersionCode = code;
            foreach (var provider in root.Descendants("provider"))
            {
                var name = (string)provider.Attribute(android + "name");
                var authorities = (string)provider.Attribute(android + "authorities");
                if (name != null && authorities != null)
                    PackageManager.ProviderAuthorities[name] = authorities.Split(';')[0];
            }
        }

        IEnumerable<Type> AppTypes()
        {
            if (AppAssembly == null)
                return Enumerable.Empty<Type>();
            try
            {
                return AppAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        IEnumerable<Type> ManifestReceivers(Intent intent)
        {
            return AppTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<BroadcastReceiverAttribute>(false).Any()
                && t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => f.Actions.Contains(intent.Action)));
        }

        /// <summary>
        /// Makes this the current device and starts it: a fresh UI thread runs the main looper, and
        /// on it the app's Application class (the one with [Application], else a plain one) is
        /// created, as Android creates it before the first component.
        /// </summary>
        public void Boot()
        {
            if (uiThread != null)
                throw new InvalidOperationException("The device is running already");
            Current = this;
            Directory.CreateDirectory(DataRoot);
            NetworkMeter.Start();
            var looper = Looper.MainLooper;
            looper.Reset();
            using (var ready = new ManualResetEventSlim())
            {
                uiThread = new Thread(() =>
                {
                    Looper.PrepareMainLooper();
                    appWork.Value = this;
                    ready.Set();
                    looper.Loop();
                })
                { IsBackground = true, Name = "main" };
                uiThread.Start();
                ready.Wait();
            }
            Run(CreateApplication);
        }

        void CreateApplication()
        {
            var type = AppTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<ApplicationAttribute>(false).Any());
            Application application;
            if (type == null)
                application = new Application();
            else if (type.GetConstructor(Type.EmptyTypes) != null)
                application = (Application)Activator.CreateInstance(type);
            else
                application = (Application)Activator.CreateInstance(type, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            Application = application;
            application.OnCreate();
        }

        /// <summary>Stops the UI thread, as when the app's process ends: no lifecycle method runs.</summary>
        public void Shutdown()
        {
            var thread = uiThread;
            if (thread == null)
                return;
            uiThread = null;
            Looper.MainLooper.Quit();
            thread.Join(TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// The launcher's tap on the app's icon (call on the UI thread): with an activity of the
        /// app open, its task comes back to the front; else the MainLauncher activity starts
        /// (action MAIN, category LAUNCHER).
        /// </summary>
        public void Launch()
        {
            var top = TopActivity;
            if (top != null)
            {
                BringToFront(top);
                return;
            }
            if (LauncherActivity == null)
                throw new InvalidOperationException("The app declares no activity with MainLauncher = true");
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.Component = new ComponentName(Application, LauncherActivity);
            intent.AddFlags(ActivityFlags.NewTask);
            StartActivity(Application, intent, -1);
        }

        /// <summary>Queues an action on the UI thread, as input events are queued; what it throws is a crash.</summary>
        public void Post(Action action) => Looper.MainLooper.Post(action);

        /// <summary>Runs an action on the UI thread and waits for it; what it throws is thrown here.</summary>
        public void Run(Action action) => Run<object>(() =>
        {
            action();
            return null;
        });

        /// <summary>Runs a function on the UI thread and waits for its result; what it throws is thrown here.</summary>
        public T Run<T>(Func<T> function)
        {
            var looper = Looper.MainLooper;
            if (looper.IsCurrentThread)
                return function();
            if (uiThread == null)
                throw new InvalidOperationException("The device is not running (call Boot first)");
            var result = default(T);
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                looper.Post(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        /// <summary>
        /// Waits until the app has settled: the UI thread has no message due and none running, no
        /// AsyncTask, job or HTTP request of the app is unfinished, and no other thread is at work
        /// for the app, all of it so for QuietPeriod with no message run meanwhile. False when the timeout
        /// passes first (BusyWith then says what was still going on).
        /// </summary>
        public bool WaitUntilIdle(TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            var looper = Looper.MainLooper;
            var quiet = Stopwatch.StartNew();
            long executed = -1;
            while (clock.Elapsed < timeout)
            {
                var nowExecuted = looper.Executed;
                if (BusyWith() != null || nowExecuted != executed)
                {
                    executed = nowExecuted;
                    quiet.Restart();
                }
                else if (quiet.Elapsed >= QuietPeriod)
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>What keeps the app busy now, or null when it is idle.</summary>
        public string BusyWith()
        {
            if (!Looper.MainLooper.IsIdle)
                return "the UI thread";
            if (Volatile.Read(ref backgroundWork) > 0)
                return "an AsyncTask";
            lock (runningJobs)
            {
                if (runningJobs.Count > 0)
                    return "the job " + runningJobs[0].Tag;
            }
            if (NetworkMeter.ActiveRequests > 0)
                return "an HTTP request";
            if (Volatile.Read(ref appThreads) > 0)
                return "the app's work on other threads";
            return null;
        }

        /// <summary>
        /// Work the app set off from its UI thread (tasks, awaits, timers, pool items) carries the
        /// UI thread's execution context and with it this value: a thread that takes it up is at
        /// work for the app until it lets go of it. Threads of the host program never carry it.
        /// </summary>
        static readonly AsyncLocal<Device> appWork = new AsyncLocal<Device>(OnAppWorkChanged);

        static void OnAppWorkChanged(AsyncLocalValueChangedArgs<Device> change)
        {
            if (!change.ThreadContextChanged || Looper.MainLooper.IsCurrentThread)
                return;
            if (change.PreviousValue != null)
                Interlocked.Decrement(ref change.PreviousValue.appThreads);
            if (change.CurrentValue != null)
                Interlocked.Increment(ref change.CurrentValue.appThreads);
        }

        internal void BackgroundWorkStarted() => Interlocked.Increment(ref backgroundWork);

        internal void BackgroundWorkFinished() => Interlocked.Decrement(ref backgroundWork);

        internal void ReportCrash(Exception e)
        {
            lock (crashes)
                crashes.Add(e);
            lock (Log)
                Log.Add("E/AndroidRuntime: FATAL EXCEPTION: main " + e);
        }

        /// <summary>The Back key (call on the UI thread): a shown dialog or popup menu takes it first, else the top activity.</summary>
        public void PressBack()
        {
            Dialog dialog;
            lock (Dialogs)
                dialog = Dialogs.LastOrDefault();
            if (dialog != null)
            {
                var listener = (dialog as AlertDialog)?.OnKeyListener;
                var handled = listener != null
                    && (listener.OnKey(dialog, Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back))
                        | listener.OnKey(dialog, Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back)));
                if (!handled && dialog.Cancelable && dialog.IsShowing)
                    dialog.Cancel();
                return;
            }
            Android.Support.V7.Widget.PopupMenu popup;
            lock (PopupMenus)
                popup = PopupMenus.LastOrDefault();
            if (popup != null)
            {
                popup.Dismiss();
                return;
            }
            var top = TopActivity;
            if (top == null)
                return;
            top.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Back));
            top.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back));
        }

        /// <summary>
        /// The options menu of an activity as it would show now: built by OnCreateOptionsMenu (and
        /// the fragments that have one) when first asked for or when those fragments changed, then
        /// prepared by OnPrepareOptionsMenu. Call on the UI thread.
        /// </summary>
        public IMenu OptionsMenu(Activity activity)
        {
            var withMenus = AllFragments(activity).Where(f => f.HasOptionsMenu && f.IsAdded && !f.IsHidden).ToList();
            var key = string.Join(",", withMenus.Select(f => f.GetHashCode()));
            if (activity.OptionsMenu == null || activity.OptionsMenuKey != key)
            {
                var menu = new Android.Views.Menu(activity);
                activity.OnCreateOptionsMenu(menu);
                foreach (var fragment in withMenus)
                    fragment.OnCreateOptionsMenu(menu, activity.MenuInflater);
                activity.OptionsMenu = menu;
                activity.OptionsMenuKey = key;
            }
            activity.OnPrepareOptionsMenu(activity.OptionsMenu);
            return activity.OptionsMenu;
        }

        /// <summary>
        /// A pick in the options menu (or the toolbar's home button, item Android.Resource.Id.Home):
        /// the activity first, then its fragments; an unhandled home goes up. Call on the UI thread.
        /// </summary>
        public bool SelectOptionsItem(Activity activity, IMenuItem item)
        {
            if (activity.OnOptionsItemSelected(item))
                return true;
            foreach (var fragment in AllFragments(activity).Where(f => f.HasOptionsMenu && f.IsAdded && !f.IsHidden))
            {
                if (fragment.OnOptionsItemSelected(item))
                    return true;
            }
            if (item.ItemId == Android.Resource.Id.Home && activity is Android.Support.V7.App.AppCompatActivity compat
                && compat.SupportActionBar != null && compat.SupportActionBar.DisplayHomeAsUpEnabled)
                return compat.OnSupportNavigateUp();
            return false;
        }

        // Launching and finishing; these run on the UI thread.

        void Launch(Activity from, Intent intent, int requestCode)
        {
            var type = intent.Component.Type;
            var declared = type.GetCustomAttributes<ActivityAttribute>(false).FirstOrDefault();
            var mode = declared?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
            var top = TopActivity;
            var singleTop = mode == Android.Content.PM.LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0;
            var reuses = mode == Android.Content.PM.LaunchMode.SingleTask || mode == Android.Content.PM.LaunchMode.SingleInstance || singleTop;

            Activity existing = null;
            if ((intent.Flags & ActivityFlags.ClearTop) != 0 || mode == Android.Content.PM.LaunchMode.SingleTask || mode == Android.Content.PM.LaunchMode.SingleInstance)
            {
                lock (Activities)
                    existing = Activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            }
            else if (singleTop && top != null && top.GetType() == type && !top.IsFinishing)
            {
                existing = top;
            }

            if (existing != null)
            {
                // Everything above the one found goes; a standard activity found by ClearTop goes too
                // and is made anew, any other takes the intent.
                List<Activity> above;
                lock (Activities)
                    above = Activities.Skip(Activities.IndexOf(existing) + 1).Reverse().ToList();
                foreach (var activity in above)
                    TakeDown(activity);
                if (reuses)
                {
                    if (existing.LifecycleState == "resumed")
                        Pause(existing);
                    existing.PerformNewIntent(intent);
                    BringToFront(existing);
                    return;
                }
                TakeDown(existing);
                top = TopActivity;
            }

            var created = (Activity)Activator.CreateInstance(type);
            created.PerformAttach(Application, intent);
            // The title is the activity's label, else the app's.
            created.Title = ResourceTable.ResolveText(declared?.Label ?? applicationLabel);
            if (requestCode >= 0 && from != null)
            {
                created.Caller = from;
                created.RequestCode = requestCode;
            }
            if (top != null && top.LifecycleState == "resumed")
                Pause(top);
            lock (Activities)
                Activities.Add(created);
            created.PerformCreate(null);
            var fragments = (created as SupportFragmentActivity)?.SupportFragmentManager;
            fragments?.ExecutePendingTransactions();
            if (created.IsFinishing)
            {
                // Finish in OnCreate: the activity is destroyed at once, with no start or resume.
                TakeDown(created);
                if (top != null && TopActivity == top)
                    BringToFront(top);
                return;
            }
            created.PerformStart();
            MoveFragments(created, "started");
            created.PerformResume();
            MoveFragments(created, "resumed");
            if (top != null && top != created && !top.IsDestroyed)
            {
                if (top.GetType().GetCustomAttributes<ActivityAttribute>(false).Any(a => a.NoHistory))
                {
                    top.Finish();
                    TakeDown(top);
                }
                else
                {
                    Stop(top);
                }
            }
        }

        void CompleteFinish(Activity activity)
        {
            bool wasTop;
            lock (Activities)
            {
                if (!Activities.Contains(activity))
                    return;
                wasTop = Activities.LastOrDefault() == activity;
            }
            if (activity.LifecycleState == "resumed")
                Pause(activity);
            lock (Activities)
                Activities.Remove(activity);
            HandBackResult(activity);
            if (wasTop && TopActivity != null)
                BringToFront(TopActivity);
            TakeDown(activity);
        }

        void HandBackResult(Activity activity)
        {
            if (activity.Caller == null || activity.RequestCode < 0 || activity.Caller.IsDestroyed)
                return;
            lock (pendingResults)
                pendingResults.Add(new PendingResult(activity.Caller, activity.RequestCode, activity.ResultCode, activity.ResultData));
            activity.Caller = null;
        }

        /// <summary>Brings an activity of the stack to resumed: restarted if stopped, its results handed over first.</summary>
        void BringToFront(Activity activity)
        {
            if (activity.LifecycleState == "stopped")
            {
                activity.PerformRestart();
                activity.PerformStart();
                MoveFragments(activity, "started");
            }
            List<PendingResult> results;
            lock (pendingResults)
            {
                results = pendingResults.Where(r => r.Caller == activity).ToList();
                pendingResults.RemoveAll(r => r.Caller == activity);
            }
            foreach (var result in results)
                activity.PerformActivityResult(result.RequestCode, result.ResultCode, result.Data);
            if (activity.LifecycleState != "resumed" && !activity.IsDestroyed)
            {
                activity.PerformResume();
                MoveFragments(activity, "resumed");
            }
        }

        void Pause(Activity activity)
        {
            MoveFragments(activity, "paused");
            activity.PerformPause();
        }

        void Stop(Activity activity)
        {
            if (activity.LifecycleState == "resumed")
                Pause(activity);
            if (activity.LifecycleState == "paused" || activity.LifecycleState == "started")
            {
                MoveFragments(activity, "stopped");
                activity.PerformStop();
            }
        }

        /// <summary>Takes an activity out of the stack and destroys it, with its fragments, dialogs and popups.</summary>
        void TakeDown(Activity activity)
        {
            if (activity.IsDestroyed)
                return;
            if (activity.LifecycleState != "created")
                Stop(activity);
            lock (Activities)
                Activities.Remove(activity);
            HandBackResult(activity);
            if (activity is SupportFragmentActivity fragmentActivity)
                DestroyFragments(fragmentActivity.SupportFragmentManager);
            activity.PerformDestroy();
            // Windows the activity left open go with it (Android removes them and logs a leak).
            lock (Dialogs)
                Dialogs.RemoveAll(d => d.Context == activity);
            lock (PopupMenus)
                PopupMenus.RemoveAll(p => p.Context == activity);
        }

        static IEnumerable<SupportFragment> AllFragments(Activity activity)
        {
            return activity is SupportFragmentActivity fragmentActivity ? AllFragments(fragmentActivity.SupportFragmentManager) : Enumerable.Empty<SupportFragment>();
        }

        static IEnumerable<SupportFragment> AllFragments(SupportFragmentManager manager)
        {
            foreach (var fragment in manager.Fragments)
            {
                yield return fragment;
                var children = fragment.ChildFragmentManagerIfMade;
                if (children != null)
                {
                    foreach (var child in AllFragments(children))
                        yield return child;
                }
            }
        }

        /// <summary>Moves an activity's fragments (and theirs) along to its state: started, resumed, paused or stopped.</summary>
        static void MoveFragments(Activity activity, string state)
        {
            if (activity is SupportFragmentActivity fragmentActivity)
                MoveFragments(fragmentActivity.SupportFragmentManager, state);
        }

        static void MoveFragments(SupportFragmentManager manager, string state)
        {
            manager.ExecutePendingTransactions();
            foreach (var fragment in manager.Fragments)
            {
                Move(fragment, state);
                var children = fragment.ChildFragmentManagerIfMade;
                if (children != null)
                    MoveFragments(children, state);
            }
        }

        static void Move(SupportFragment fragment, string state)
        {
            switch (state)
            {
                case "started":
                    if (fragment.LifecycleState == "activity-created" || fragment.LifecycleState == "stopped")
                        fragment.PerformStart();
                    break;
                case "resumed":
                    Move(fragment, "started");
                    if (fragment.LifecycleState == "started" || fragment.LifecycleState == "paused")
                        fragment.PerformResume();
                    break;
                case "paused":
                    if (fragment.LifecycleState == "resumed")
                        fragment.PerformPause();
                    break;
                case "stopped":
                    Move(fragment, "paused");
                    if (fragment.LifecycleState == "started" || fragment.LifecycleState == "paused")
                        fragment.PerformStop();
                    break;
            }
        }

        void DestroyFragments(SupportFragmentManager manager)
        {
            foreach (var fragment in manager.Fragments)
            {
                var children = fragment.ChildFragmentManagerIfMade;
                if (children != null)
                    DestroyFragments(children);
                DetachFragment(manager, fragment, false);
            }
        }

        sealed class PendingResult
        {
            public PendingResult(Activity caller, int requestCode, Result resultCode, Intent data)
            {
                Caller = caller;
                RequestCode = requestCode;
                ResultCode = resultCode;
                Data = data;
            }

            public Activity Caller { get; }
            public int RequestCode { get; }
            public Result ResultCode { get; }
            public Intent Data { get; }
        }

        /// <summary>Counts the HTTP requests in flight in this process (the System.Net.Http meter's active requests).</summary>
        static class NetworkMeter
        {
            static MeterListener listener;
            static long active;

            public static long ActiveRequests => Interlocked.Read(ref active);

            public static void Start()
            {
                if (listener != null)
                    return;
                listener = new MeterListener
                {
                    InstrumentPublished = (instrument, l) =>
                    {
                        if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                            l.EnableMeasurementEvents(instrument);
                    },
                };
                listener.SetMeasurementEventCallback<long>((instrument, value, tags, state) => Interlocked.Add(ref active, value));
                listener.Start();
            }
        }
    }
}
