// A stand-in of the Android host for running the app on a plain .NET machine: the device itself.
// Android.Host is not an Android API; it is where the stand-in keeps what a device keeps (the
// app's resources and data folder, the activity stack, the receivers, the scheduled jobs, and the
// toasts, dialogs, notifications and intents for other apps that a driver reads), so that a host
// program can start the app and drive it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Host
{
    public sealed partial class Device
    {
        static Device current = new Device();

        /// <summary>The running device. A host may replace it with a fresh one before it starts the app.</summary>
        public static Device Current
        {
            get => current;
            set => current = value ?? new Device();
        }

        public Device()
        {
            ResourceTable = new ResourceTable();
            Resources = new Resources(ResourceTable);
            PackageManager = new PackageManager();
            ContentResolver = new ContentResolver();
            DataRoot = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-host");
        }

        /// <summary>The app's package name, from its manifest.</summary>
        public string PackageName { get; set; }

        /// <summary>The folder that stands for the device's data directory; app folders go under it.</summary>
        public string DataRoot { get; set; }

        public ResourceTable ResourceTable { get; }
        public Resources Resources { get; }
        public AssetManager Assets { get; set; } = new AssetManager(null);
        public PackageManager PackageManager { get; }
        public ContentResolver ContentResolver { get; }

        /// <summary>The app's Application object (Android.App.Application.Context).</summary>
        public Application Application { get; set; }

        /// <summary>The activities started, the top last.</summary>
        public List<Activity> Activities { get; } = new List<Activity>();

        /// <summary>Intents that no class of the app handles (a browser, e-mail, a chooser, another app).</summary>
        public List<Intent> ExternalIntents { get; } = new List<Intent>();

        /// <summary>Starts of the app's own activities, in order, with the request code (-1 for none).</summary>
        public List<ActivityStart> ActivityStarts { get; } = new List<ActivityStart>();

        public List<Android.Widget.Toast> Toasts { get; } = new List<Android.Widget.Toast>();

        /// <summary>Dialogs shown and not yet dismissed.</summary>
        public List<Dialog> Dialogs { get; } = new List<Dialog>();

        public List<Notification> Notifications { get; } = new List<Notification>();

        /// <summary>Popup menus shown and not yet dismissed.</summary>
        public List<Android.Support.V7.Widget.PopupMenu> PopupMenus { get; } = new List<Android.Support.V7.Widget.PopupMenu>();

        /// <summary>Jobs scheduled through the job dispatcher and not cancelled.</summary>
        public List<Firebase.JobDispatcher.Job> Jobs { get; } = new List<Firebase.JobDispatcher.Job>();

        /// <summary>The device log (Android.Util.Log), one line an entry.</summary>
        public List<string> Log { get; } = new List<string>();

        readonly List<Registration> receivers = new List<Registration>();
        readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        public Java.IO.File AppDirectory(string name)
        {
            var path = System.IO.Path.Combine(DataRoot, "data", PackageName ?? "app", name);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    switch (name)
                    {
                        case Context.ActivityService:
                            service = new ActivityManager();
                            break;
                        case Context.InputMethodService:
                            service = new Android.Views.InputMethods.InputMethodManager();
                            break;
                        case Context.NotificationService:
                            service = new NotificationManager();
                            break;
                        default:
                            return null;
                    }
                    services[name] = service;
                }
                return service;
            }
        }

        /// <summary>
        /// Starts what an intent names. An intent for another app is kept in ExternalIntents; one for
        /// the app's own activity is kept in ActivityStarts and launched on the UI thread, as
        /// Android launches it once the caller's message is done.
        /// </summary>
        public void StartActivity(Context from, Intent intent, int requestCode)
        {
            var type = intent.Component?.Type;
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                lock (ExternalIntents)
                    ExternalIntents.Add(intent);
                return;
            }
            lock (ActivityStarts)
                ActivityStarts.Add(new ActivityStart(from, intent, requestCode));
            Android.OS.Looper.MainLooper.Post(() => Launch(from as Activity, intent, requestCode));
        }

        /// <summary>
        /// A link the user taps outside the app (call on the UI thread): as Android resolves it, the
        /// app's activity whose intent filter takes a VIEW of the link's scheme, host and path gets
        /// it, in a new task; any other link is for another app (a browser).
        /// </summary>
        public void OpenLink(string url)
        {
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            intent.AddCategory(Intent.CategoryBrowsable);
            intent.AddFlags(ActivityFlags.NewTask);
            var path = uri.Path ?? string.Empty;
            var target = AppTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f =>
                f.Actions.Contains(Intent.ActionView)
                && f.DataSchemes != null && f.DataSchemes.Contains(uri.Scheme)
                && (f.DataHosts == null || f.DataHosts.Contains(uri.Host))
                && ((f.DataPathPrefixes == null && f.DataPathPatterns == null)
                    || (f.DataPathPrefixes ?? new string[0]).Any(p => path.StartsWith(p, StringComparison.Ordinal))
                    || (f.DataPathPatterns ?? new string[0]).Contains(path))));
            if (target != null)
                intent.Component = new ComponentName(Application, target);
            StartActivity(Application, intent, -1);
        }

        /// <summary>An activity called Finish: on the UI thread it is taken down and its result handed back.</summary>
        public void FinishActivity(Activity activity)
        {
            Android.OS.Looper.MainLooper.Post(() => CompleteFinish(activity));
        }

        /// <summary>
        /// A fragment was added to a manager: it is attached and created once, then its view (or,
        /// for a dialog fragment, its dialog) is made and placed in its container, and it is
        /// started and resumed as far as its activity is. (Device.Running moves fragments along
        /// when their activity's state changes later.)
        /// </summary>
        public void AttachFragment(Android.Support.V4.App.FragmentManager manager, Android.Support.V4.App.Fragment fragment)
        {
            var activity = manager.Activity;
            if (fragment.Activity == null)
            {
                fragment.PerformAttach(activity, manager);
                fragment.PerformCreate(null);
            }
            var state = activity?.LifecycleState;
            if (state == null || state == "initialized" || activity.IsDestroyed)
                return;
            if (fragment is Android.Support.V4.App.DialogFragment dialogFragment && dialogFragment.ShowsDialog)
            {
                var dialog = dialogFragment.OnCreateDialog(null);
                dialogFragment.Dialog = dialog;
                if (dialog != null)
                {
                    if (!dialogFragment.Cancelable)
                        dialog.SetCancelable(false);
                    // As on Android, a dialog that goes away takes its fragment with it.
                    dialog.DismissEvent += (sender, e) =>
                    {
                        if (dialogFragment.IsAdded)
                            dialogFragment.Dismiss();
                    };
                    // The fragment's own view, if it makes one, is the dialog's content.
                    var content = fragment.PerformCreateView(activity.LayoutInflater, null, null);
                    if (content != null)
                        dialog.SetContentView(content);
                    dialog.Show();
                }
            }
            else
            {
                var container = fragment.Id == 0 ? null : (manager.Parent?.View?.FindViewById(fragment.Id) ?? activity.FindViewById(fragment.Id)) as Android.Views.ViewGroup;
                fragment.PerformCreateView(activity.LayoutInflater, container, null);
            }
            fragment.PerformActivityCreated(null);
            if (state == "started" || state == "resumed" || state == "paused")
                fragment.PerformStart();
            if (state == "resumed")
                fragment.PerformResume();
        }

        /// <summary>
        /// A fragment was removed from a manager: it is paused and stopped, its view taken out; kept
        /// on the back stack it stays created, else it is destroyed and detached.
        /// </summary>
        public void DetachFragment(Android.Support.V4.App.FragmentManager manager, Android.Support.V4.App.Fragment fragment, bool keptOnBackStack)
        {
            if (fragment.LifecycleState == "resumed")
                fragment.PerformPause();
            if (fragment.LifecycleState == "started" || fragment.LifecycleState == "paused")
                fragment.PerformStop();
            if (fragment is Android.Support.V4.App.DialogFragment dialogFragment)
                dialogFragment.Dialog?.Dismiss();
            if (fragment.View != null)
            {
                fragment.View.ParentGroup?.RemoveView(fragment.View);
                fragment.PerformDestroyView();
            }
            if (!keptOnBackStack)
            {
                fragment.PerformDestroy();
                fragment.PerformDetach();
            }
        }

        /// <summary>
        /// Runs a scheduled job on the calling thread (the UI thread, as on Android): creates its
        /// service on the app's context and starts it. Until its service reports it finished, the
        /// job counts as the app's background work.
        /// </summary>
        public bool RunJob(Firebase.JobDispatcher.Job job)
        {
            var service = (Firebase.JobDispatcher.JobService)Activator.CreateInstance(job.Service);
            service.PerformAttach(Application);
            service.OnCreate();
            job.Finished = false;
            lock (runningJobs)
                runningJobs.Add(job);
            var working = false;
            try
            {
                working = service.OnStartJob(job);
            }
            finally
            {
                if (!working)
                    JobFinished(job, false);
            }
            return working;
        }

        /// <summary>A job's run ended; a one-off job is then no longer kept.</summary>
        public void JobFinished(Firebase.JobDispatcher.IJobParameters parameters, bool needsReschedule)
        {
            if (parameters is Firebase.JobDispatcher.Job job)
            {
                job.Finished = true;
                if (!job.Recurring && !needsReschedule)
                {
                    lock (Jobs)
                        Jobs.Remove(job);
                }
                lock (runningJobs)
                    runningJobs.Remove(job);
            }
        }

        /// <summary>A job was scheduled: one that may run now is run on the UI thread as soon as it is free.</summary>
        public void JobScheduled(Firebase.JobDispatcher.Job job)
        {
            if (job.Trigger.IsImmediate)
                Android.OS.Looper.MainLooper.Post(() =>
                {
                    bool kept;
                    lock (Jobs)
                        kept = Jobs.Contains(job);
                    if (kept)
                        RunJob(job);
                });
        }

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, bool local)
        {
            lock (receivers)
                receivers.Add(new Registration { Receiver = receiver, Filter = filter, Local = local });
        }

        public void UnregisterReceiver(BroadcastReceiver receiver, bool local)
        {
            lock (receivers)
            {
                if (receivers.RemoveAll(r => r.Receiver == receiver && r.Local == local) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>Delivers a broadcast to each receiver registered for it, on the UI thread.</summary>
        public void SendBroadcast(Context from, Intent intent, bool local)
        {
            List<Registration> targets;
            lock (receivers)
                targets = receivers.Where(r => r.Local == local && r.Filter.Matches(intent)).ToList();
            var context = (Context)Application ?? from;
            foreach (var target in targets)
                Android.OS.Looper.MainLooper.Post(() => target.Receiver.OnReceive(context, intent));
            // A broadcast for everyone also reaches the receivers the app declares in its manifest.
            if (!local)
            {
                foreach (var type in ManifestReceivers(intent))
                    Android.OS.Looper.MainLooper.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(context, intent));
            }
        }

        sealed class Registration
        {
            public BroadcastReceiver Receiver;
            public IntentFilter Filter;
            public bool Local;
        }
    }

    public sealed class ActivityStart
    {
        public ActivityStart(Context from, Intent intent, int requestCode)
        {
            From = from;
            Intent = intent;
            RequestCode = requestCode;
        }

        public Context From { get; }
        public Intent Intent { get; }
        public int RequestCode { get; }
    }

    /// <summary>
    /// The app's resource ids and values. Ids and names come from the app's generated Resource
    /// class (its nested classes Id, Layout, String, ... hold int constants); values come from the
    /// files of its Resources folder (values/*.xml for strings, colours and integers; layout, menu
    /// and other folders for files by name).
    /// </summary>
    public sealed class ResourceTable
    {
        readonly Dictionary<int, Entry> byId = new Dictionary<int, Entry>();
        readonly Dictionary<string, int> byName = new Dictionary<string, int>(StringComparer.Ordinal);
        readonly Dictionary<string, string> strings = new Dictionary<string, string>(StringComparer.Ordinal);
        readonly Dictionary<string, string> colors = new Dictionary<string, string>(StringComparer.Ordinal);
        readonly Dictionary<string, int> integers = new Dictionary<string, int>(StringComparer.Ordinal);

        public ResourceTable()
        {
            AddFramework("id", "home", Android.Resource.Id.Home);
            AddFramework("id", "list", Android.Resource.Id.List);
            AddFramework("id", "text1", Android.Resource.Id.Text1);
            AddFramework("layout", "simple_list_item_1", Android.Resource.Layout.SimpleListItem1);
            AddFramework("layout", "simple_list_item_single_choice", Android.Resource.Layout.SimpleListItemSingleChoice);
            AddFramework("style", "Theme.Black.NoTitleBar.Fullscreen", Android.Resource.Style.ThemeBlackNoTitleBarFullscreen);
            AddFramework("color", "transparent", Android.Resource.Color.Transparent);
        }

        void AddFramework(string kind, string name, int id)
        {
            byId[id] = new Entry(kind, "android:" + name);
            byName["android:" + kind + "/" + name] = id;
        }

        /// <summary>The app's Resources folder, where its files are found by kind and name.</summary>
        public string ResourcesFolder { get; private set; }

        /// <summary>Reads the ids of a generated Resource class: each nested class is a kind.</summary>
        public void Add(Type resourceClass)
        {
            foreach (var kind in resourceClass.GetNestedTypes(BindingFlags.Public))
            {
                var kindName = ToKindName(kind.Name);
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.FieldType != typeof(int))
                        continue;
                    var id = (int)field.GetValue(null);
                    byId[id] = new Entry(kindName, field.Name);
                    byName[kindName + "/" + field.Name] = id;
                }
            }
        }

        /// <summary>Reads the values files of a Resources folder and keeps the folder for files by name.</summary>
        public void Load(string resourcesFolder)
        {
            ResourcesFolder = resourcesFolder;
            var values = System.IO.Path.Combine(resourcesFolder, "values");
            if (!System.IO.Directory.Exists(values))
                return;
            foreach (var file in System.IO.Directory.GetFiles(values, "*.xml"))
            {
                var root = XDocument.Load(file).Root;
                if (root == null)
                    continue;
                foreach (var element in root.Elements())
                {
                    var name = (string)element.Attribute("name");
                    if (name == null)
                        continue;
                    switch (element.Name.LocalName)
                    {
                        case "string":
                            strings[name] = UnescapeString(element);
                            break;
                        case "color":
                            colors[name] = element.Value.Trim();
                            break;
                        case "integer":
                            integers[name] = int.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);
                            break;
                        case "item":
                            var type = (string)element.Attribute("type");
                            if (type == "color")
                                colors[name] = element.Value.Trim();
                            else if (type == "integer")
                                integers[name] = int.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);
                            else if (type == "string")
                                strings[name] = UnescapeString(element);
                            break;
                    }
                }
            }
        }

        public int GetId(string kind, string name) => name != null && byName.TryGetValue(kind + "/" + name, out var id) ? id : 0;

        public string GetName(int id) => byId.TryGetValue(id, out var entry) ? entry.Name : null;

        public string GetKind(int id) => byId.TryGetValue(id, out var entry) ? entry.Kind : null;

        public string GetString(int id) => byId.TryGetValue(id, out var entry) && strings.TryGetValue(entry.Name, out var value) ? value : null;

        public Android.Graphics.Color? GetColor(int id)
        {
            if (!byId.TryGetValue(id, out var entry))
                return null;
            var seen = 0;
            var name = entry.Name;
            while (colors.TryGetValue(name, out var value) && seen++ < 8)
            {
                if (!value.StartsWith("@color/", StringComparison.Ordinal))
                    return Android.Graphics.Color.ParseColor(value);
                name = value.Substring("@color/".Length);
            }
            return null;
        }

        public int? GetInteger(int id) => byId.TryGetValue(id, out var entry) && integers.TryGetValue(entry.Name, out var value) ? value : (int?)null;

        /// <summary>The file that stands for a layout, menu or other file resource, or null.</summary>
        public string GetFile(int id)
        {
            if (ResourcesFolder == null || !byId.TryGetValue(id, out var entry))
                return null;
            var folder = System.IO.Path.Combine(ResourcesFolder, entry.Kind);
            if (!System.IO.Directory.Exists(folder))
                return null;
            return System.IO.Directory.GetFiles(folder, entry.Name + ".*").FirstOrDefault();
        }

        /// <summary>Resolves an "@kind/name" reference (as in layouts and attributes) to its id.</summary>
        public int Resolve(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference[0] != '@')
                return 0;
            var body = reference.TrimStart('@', '+');
            var framework = body.StartsWith("android:", StringComparison.Ordinal);
            if (framework)
                body = body.Substring("android:".Length);
            var slash = body.IndexOf('/');
            if (slash < 0)
                return 0;
            var kind = body.Substring(0, slash);
            var name = body.Substring(slash + 1);
            return framework ? (byName.TryGetValue("android:" + kind + "/" + name, out var id) ? id : 0) : GetId(kind, name);
        }

        /// <summary>Resolves a layout or attribute text: "@string/x" gives the string, anything else itself.</summary>
        public string ResolveText(string text)
        {
            if (text != null && text.StartsWith("@string/", StringComparison.Ordinal))
                return strings.TryGetValue(text.Substring("@string/".Length), out var value) ? value : text;
            return text;
        }

        static string ToKindName(string className)
        {
            switch (className)
            {
                case "Attribute": return "attr";
                case "Dimension": return "dimen";
                case "Boolean": return "bool";
                case "Animation": return "anim";
                default: return className.ToLowerInvariant();
            }
        }

        static string UnescapeString(XElement element)
        {
            var text = string.Concat(element.Nodes().Select(n => n is XText t ? t.Value : n.ToString()));
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                return text.Substring(1, text.Length - 2);
            return text.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Replace("\\@", "@").Replace("\\?", "?");
        }

        readonly struct Entry
        {
            public Entry(string kind, string name)
            {
                Kind = kind;
                Name = name;
            }

            public string Kind { get; }
            public string Name { get; }
        }
    }
}
