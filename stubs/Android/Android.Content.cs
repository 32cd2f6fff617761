// A stand-in of the Android host for running the app on a plain .NET machine: Android.Content
// with its Res and PM parts (contexts, intents, broadcast receivers, resources looked up in the
// app's own tables), replacing Xamarin.Android's Mono.Android. Only the members the app calls are
// here; the running device behind them is Android.Host.Device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// Mirrors the Android.Content, Android.Content.PM and Android.Content.Res types the app uses,
    /// handing device work such as starting activities, broadcasts, receivers, files, services and
    /// package facts to Device.Current. Resource lookups go to a ResourceTable built from the app's
    /// own resources. Intents carry extras in a Bundle, and receivers are matched through
    /// IntentFilter.Matches.
    /// </summary>
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x00000001,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        ClearWhenTaskReset = 0x00080000,
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    /// <summary>Something that can run code in the app: the application, an activity, a service.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string ConnectivityService = "connectivity";

        public abstract Context ApplicationContext { get; }
        public virtual Android.Content.Res.Resources Resources => Device.Current.Resources;
        public virtual Android.Content.Res.AssetManager Assets => Device.Current.Assets;
        public virtual string PackageName => Device.Current.PackageName;
        public virtual PM.PackageManager PackageManager => Device.Current.PackageManager;
        public virtual ContentResolver ContentResolver => Device.Current.ContentResolver;

        public virtual Java.IO.File FilesDir => Device.Current.AppDirectory("files");
        public virtual Java.IO.File CacheDir => Device.Current.AppDirectory("cache");

        public virtual Java.IO.File GetDir(string name, FileCreationMode mode) => Device.Current.AppDirectory("app_" + name);

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public virtual Java.Lang.Object GetSystemService(string name) => Device.Current.GetSystemService(name);

        public virtual void StartActivity(Intent intent) => Device.Current.StartActivity(this, intent, -1);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual void SendBroadcast(Intent intent) => Device.Current.SendBroadcast(this, intent, false);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            // Android's registerReceiver returns the current sticky broadcast that matches the
            // filter, if there is one; here it always returns null.
            Device.Current.RegisterReceiver(receiver, filter, false);
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Device.Current.UnregisterReceiver(receiver, false);
    }

    /// <summary>A context that hands its work on to a base context (the application's).</summary>
    public class ContextWrapper : Context
    {
        Context baseContext;

        public ContextWrapper()
        {
        }

        public ContextWrapper(Context baseContext)
        {
            this.baseContext = baseContext;
        }

        public Context BaseContext => baseContext;

        protected internal virtual void AttachBaseContext(Context context)
        {
            baseContext = context;
        }

        /// <summary>
        /// With no base context attached, this falls back to Device.Current.Application or to the
        /// wrapper itself; Android's ContextWrapper needs its base context before it can answer.
        /// </summary>
        public override Context ApplicationContext => baseContext?.ApplicationContext ?? Device.Current.Application ?? (Context)this;
    }

    public sealed class ComponentName : Java.Lang.Object, IParcelable
    {
        public ComponentName(Context context, string className)
            : this(context?.PackageName, className)
        {
        }

        public ComponentName(Context context, Type type)
            : this(context?.PackageName, type.FullName)
        {
            Type = type;
        }

        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }
        public string ClassName { get; }

        /// <summary>The app class this component names, where it is one.</summary>
        public Type Type { get; }
    }

    /// <summary>What to start or broadcast: an action, data, categories, a component and extras.</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly Bundle extras = new Bundle();
        readonly List<string> categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Component = other.Component;
            Flags = other.Flags;
            categories.AddRange(other.categories);
            extras.PutAll(other.extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public ICollection<string> Categories => categories;

        /// <summary>A copy of the extras, or null when there are none.</summary>
        public Bundle Extras => extras.IsEmpty ? null : new Bundle(extras);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!categories.Contains(category))
                categories.Add(category);
            return this;
        }

        public bool HasCategory(string category) => categories.Contains(category);

        public Intent PutExtras(Bundle bundle)
        {
            extras.PutAll(bundle);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, Bundle value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        Intent Put(string name, object value)
        {
            extras.PutRaw(name, value);
            return this;
        }

        public bool HasExtra(string name) => extras.ContainsKey(name);
        public string GetStringExtra(string name) => extras.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras.GetBoolean(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => extras.GetLong(name, defaultValue);
        public string[] GetStringArrayExtra(string name) => extras.GetStringArray(name);
        public IParcelable GetParcelableExtra(string name) => extras.Raw(name) as IParcelable;
        public Bundle GetBundleExtra(string name) => extras.GetBundle(name);

        public override string ToString()
        {
            return "Intent { " + string.Join(" ", new[]
            {
                Action != null ? "act=" + Action : null,
                categories.Count > 0 ? "cat=[" + string.Join(",", categories) + "]" : null,
                Data != null ? "dat=" + Data : null,
                Type != null ? "typ=" + Type : null,
                Component != null ? "cmp=" + Component.ClassName : null,
                !extras.IsEmpty ? "(has extras)" : null,
            }.Where(s => s != null)) + " }";
        }
    }

    /// <summary>The actions (and optional categories) a receiver is registered for.</summary>
    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();
        readonly List<string> categories = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action) => actions.Add(action);
        public void AddCategory(string category) => categories.Add(category);
        public bool HasAction(string action) => actions.Contains(action);
        public IEnumerable<string> Actions => actions;

        /// <summary>Whether a broadcast of this intent reaches a receiver registered with this filter.</summary>
        public bool Matches(Intent intent) => intent.Action != null && actions.Contains(intent.Action) && intent.Categories.All(categories.Contains);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Declares a receiver in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
        public string Label { get; set; }
    }

    public class ContentResolver : Java.Lang.Object
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".pdf", "application/pdf" },
            { ".mp4", "video/mp4" },
            { ".mp3", "audio/mpeg" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".html", "text/html" },
            { ".txt", "text/plain" },
            { ".ppt", "application/vnd.ms-powerpoint" },
            { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { ".xls", "application/vnd.ms-excel" },
            { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { ".doc", "application/msword" },
            { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
        };

        /// <summary>The MIME type of the content a uri names, from its file extension.</summary>
        public string GetType(Android.Net.Uri uri)
        {
            // Android asks the provider that owns the uri for the type. Here the type comes only
            // from the path's extension in the table above, compared without regard to case, so an
            // unlisted extension or a null uri gives null.
            var extension = System.IO.Path.GetExtension(uri?.Path ?? string.Empty);
            return types.TryGetValue(extension, out var type) ? type : null;
        }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException()
        {
        }

        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnKeyListener
    {
        bool OnKey(IDialogInterface dialog, Android.Views.Keycode keyCode, Android.Views.KeyEvent e);
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x0080,
        ScreenSize = 0x0400,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Providers = 0x0008,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class ProviderInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public string Authority { get; set; }
    }

    /// <summary>What the device knows of installed packages: here, the app's own manifest facts.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }

        /// <summary>Content provider authorities by provider class name, from the manifest.</summary>
        public IDictionary<string, string> ProviderAuthorities { get; } = new Dictionary<string, string>();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Android can describe any installed package; here only the app's own package name is
            // known, and any other name throws NameNotFoundException.
            if (packageName != Device.Current.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = VersionName, VersionCode = VersionCode };
        }

        public ProviderInfo GetProviderInfo(ComponentName component, PackageInfoFlags flags)
        {
            // Authorities come only from ProviderAuthorities, keyed by the component's class name;
            // its package name is not consulted.
            if (!ProviderAuthorities.TryGetValue(component.ClassName, out var authority))
                throw new NameNotFoundException(component.ClassName);
            return new ProviderInfo { Name = component.ClassName, Authority = authority };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(Android.Graphics.Color color)
        {
            DefaultColor = color;
        }

        public Android.Graphics.Color DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
    }

    /// <summary>The app's assets folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public AssetManager(string root)
        {
            Root = root;
        }

        public string Root { get; }

        public System.IO.Stream Open(string fileName) => System.IO.File.OpenRead(System.IO.Path.Combine(Root ?? string.Empty, fileName));
    }

    /// <summary>
    /// The app's resources: ids and names from its Resource class, values (strings, colours,
    /// integers) from its Resources/values files. See Android.Host.ResourceTable.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        readonly ResourceTable table;

        public Resources(ResourceTable table)
        {
            this.table = table;
        }

        public ResourceTable Table => table;

        /// <summary>The framework's own resources; the same table here.</summary>
        public static Resources System => Device.Current.Resources;

        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>
        /// defPackage is ignored here; Android uses it to choose the package whose resources are
        /// searched.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => table.GetId(defType, name);

        public string GetResourceEntryName(int id) => table.GetName(id) ?? throw new NotFoundException(id);

        public string GetString(int id) => table.GetString(id) ?? throw new NotFoundException(id);

        public string GetString(int id, params Java.Lang.Object[] formatArgs)
        {
            var format = GetString(id);
            return global::System.String.Format(JavaFormat.ToNet(format), formatArgs.Select(a => (object)a?.ToString()).ToArray());
        }

        /// <summary>
        /// This returns the plain string. Android's getText returns styled text that can keep
        /// markup spans from the resource.
        /// </summary>
        public string GetText(int id) => GetString(id);

        public Android.Graphics.Color GetColor(int id) => table.GetColor(id) ?? throw new NotFoundException(id);

        public int GetInteger(int id) => table.GetInteger(id) ?? throw new NotFoundException(id);

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(int id) : base("Resource ID #0x" + id.ToString("x"))
            {
            }
        }
    }

    /// <summary>Turns Java format specifiers (%s, %1$s, %d) into .NET ones.</summary>
    static class JavaFormat
    {
        public static string ToNet(string format)
        {
            var sb = new global::System.Text.StringBuilder();
            var next = 0;
            for (var i = 0; i < format.Length; i++)
            {
                var c = format[i];
                if (c == '{' || c == '}')
                {
                    sb.Append(c).Append(c);
                    continue;
                }
                if (c != '%' || i + 1 >= format.Length)
                {
                    sb.Append(c);
                    continue;
                }
                var m = global::System.Text.RegularExpressions.Regex.Match(format.Substring(i), @"^%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfxXc%n])");
                if (!m.Success)
                {
                    sb.Append(c);
                    continue;
                }
                var kind = m.Groups[2].Value;
                if (kind == "%")
                    sb.Append('%');
                else if (kind == "n")
                    sb.Append('\n');
                else
                    sb.Append('{').Append(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++).Append('}');
                i += m.Length - 1;
            }
            return sb.ToString();
        }
    }
}
