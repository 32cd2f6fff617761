// A stand-in of the Android host for running the app on a plain .NET machine: Android.App
// (the application, activities and their lifecycle, services, dialogs, notifications and the
// manifest attributes), replacing Xamarin.Android's Mono.Android. Only the members the app calls
// are here; the device that starts and drives activities is Android.Host.Device.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    /// <summary>Declares an activity in the manifest; the host finds the launcher by MainLauncher.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public Type ParentActivity { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
    }

    /// <summary>Declares the application class in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Permission { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>Declares the intents a component answers.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string[] DataSchemes { get; set; }
        public string[] DataHosts { get; set; }
        public string[] DataPathPatterns { get; set; }
        public string[] DataPathPrefixes { get; set; }
        public string DataMimeType { get; set; }
        public bool AutoVerify { get; set; }
        public int Priority { get; set; }
        public string Label { get; set; }
    }

    /// <summary>The app's process-wide context. Application.Context is the running app's.</summary>
    public class Application : ContextWrapper
    {
        public Application()
        {
        }

        /// <summary>
        /// Both arguments are ignored in this stub, unlike Xamarin.Android, where they bind this
        /// object to its Java peer.
        /// </summary>
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        /// <summary>The running app's Application object.</summary>
        public static Context Context => Device.Current.Application;

        /// <summary>The UI thread's synchronization context.</summary>
        public static SynchronizationContext SynchronizationContext => Looper.MainLooper.SynchronizationContext;

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        internal void PerformAttach(Context baseContext) => AttachBaseContext(baseContext);
    }

    /// <summary>
    /// One screen. The device creates it for an intent, attaches it and runs its lifecycle
    /// (the Perform* members below); the app overrides the On* members.
    /// </summary>
    public class Activity : ContextWrapper
    {
        Window window;
        LayoutInflater layoutInflater;
        MenuInflater menuInflater;

        public Activity()
        {
        }

        public Intent Intent { get; set; }

        public Window Window => window ?? (window = new Window(this));
        public IWindowManager WindowManager => Window.WindowManager;
        public View CurrentFocus => Window.CurrentFocus;

        public LayoutInflater LayoutInflater => layoutInflater ?? (layoutInflater = new LayoutInflater(this));
        public virtual MenuInflater MenuInflater => menuInflater ?? (menuInflater = new MenuInflater(this));

        public string Title { get; set; }

        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }

        /// <summary>The state the activity has reached: created, started, resumed, paused, stopped, destroyed.</summary>
        public string LifecycleState { get; private set; } = "initialized";

        /// <summary>The result the activity has set, handed to its caller when it finishes.</summary>
        public Result ResultCode { get; private set; } = Result.Canceled;
        public Intent ResultData { get; private set; }

        /// <summary>The activity that started this one for a result, and the request code it used (-1 for none).</summary>
        public Activity Caller { get; internal set; }
        public int RequestCode { get; internal set; } = -1;

        /// <summary>The options menu, once the device has built it.</summary>
        public IMenu OptionsMenu { get; internal set; }
        internal string OptionsMenuKey { get; set; }

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.FindViewById(id) as T;

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action);
        }

        public void StartActivityForResult(Intent intent, int requestCode) => Device.Current.StartActivity(this, intent, requestCode);

        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Device.Current.FinishActivity(this);
        }

        /// <summary>
        /// Back only finishes the activity in this stub, unlike Android's Activity, which first
        /// pops its own fragment back stack if that has entries.
        /// </summary>
        public virtual void OnBackPressed() => Finish();

        bool backPressed;

        /// <summary>As on Android, Back is taken on the press and acted on when the key is released.</summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                backPressed = true;
                return true;
            }
            return false;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && backPressed)
            {
                backPressed = false;
                OnBackPressed();
                return true;
            }
            return false;
        }

        /// <summary>The window's views see a key first (an open drawer closes on Back), then the activity.</summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (e.KeyCode == Keycode.Back && OpenDrawer(Window.DecorView) is Android.Support.V4.Widget.DrawerLayout drawer)
            {
                if (e.Action == KeyEventActions.Up)
                    drawer.CloseDrawer((int)GravityFlags.Start);
                return true;
            }
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        }

        static View OpenDrawer(View view)
        {
            if (view is Android.Support.V4.Widget.DrawerLayout drawer && drawer.IsOpen)
                return drawer;
            if (view is ViewGroup group)
            {
                foreach (var child in group.Children)
                {
                    var found = OpenDrawer(child);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>
        /// Always false in this stub, unlike Android, which returns true when the target activity
        /// belongs to a different task.
        /// </summary>
        public virtual bool ShouldUpRecreateTask(Intent targetIntent) => false;

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        // The device drives the lifecycle through these.
        internal void PerformAttach(Context baseContext, Intent intent)
        {
            AttachBaseContext(baseContext);
            Intent = intent;
        }

        internal void PerformCreate(Bundle savedInstanceState) => Enter("created", () => OnCreate(savedInstanceState));
        internal void PerformStart() => Enter("started", OnStart);
        internal void PerformRestart() => OnRestart();
        internal void PerformPause() => Enter("paused", OnPause);
        internal void PerformStop() => Enter("stopped", OnStop);

        /// <summary>
        /// Resumed, the activity's window shows, and with it, as on Android, its options menu is
        /// built once (after the messages already queued, such as its fragments' transactions).
        /// </summary>
        internal void PerformResume()
        {
            Enter("resumed", OnResume);
            Android.OS.Looper.MainLooper.Post(() =>
            {
                if (OptionsMenu == null && LifecycleState == "resumed")
                    Android.Host.Device.Current.OptionsMenu(this);
            });
        }

        internal void PerformDestroy()
        {
            Enter("destroyed", OnDestroy);
            IsDestroyed = true;
        }

        void Enter(string state, Action callback)
        {
            LifecycleState = state;
            callback();
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>A background component; the job dispatcher's services derive from it.</summary>
    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }

        internal void PerformAttach(Context baseContext) => AttachBaseContext(baseContext);
    }

    /// <summary>A window over the current activity; shown dialogs are kept in Device.Dialogs.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public string Title { get; private set; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public bool CanceledOnTouchOutside { get; private set; } = true;
        public View ContentView { get; private set; }

        /// <summary>Sent when the dialog is dismissed (Android's dismiss message).</summary>
        public Message DismissMessage { get; private set; }

        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;

        public void SetTitle(string title) => Title = title;

        public void SetTitle(int titleId) => Title = Context.GetString(titleId);

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public void SetContentView(View view) => ContentView = view;

        public void SetDismissMessage(Message msg) => DismissMessage = msg;

        public virtual void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            lock (Device.Current.Dialogs)
                Device.Current.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            lock (Device.Current.Dialogs)
                Device.Current.Dialogs.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
            if (DismissMessage?.Target != null)
                DismissMessage.Target.SendMessage(DismissMessage);
        }

        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    /// <summary>A dialog with a title, a message or view, and up to three buttons a driver can press.</summary>
    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        readonly Dictionary<int, DialogButton> buttons = new Dictionary<int, DialogButton>();

        protected AlertDialog(Context context) : base(context)
        {
        }

        public string Message { get; private set; }
        public IDialogInterfaceOnKeyListener OnKeyListener { get; private set; }

        /// <summary>The buttons by which (ButtonPositive, ButtonNegative, ButtonNeutral).</summary>
        public IReadOnlyDictionary<int, DialogButton> Buttons => buttons;

        public void SetMessage(string message) => Message = message;

        /// <summary>Presses a button: its handler runs, then the dialog is dismissed.</summary>
        public void PerformButtonClick(int which)
        {
            if (buttons.TryGetValue(which, out var button))
                button.Handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public sealed class DialogButton
        {
            internal DialogButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Text = text;
                Handler = handler;
            }

            public string Text { get; }
            public EventHandler<DialogClickEventArgs> Handler { get; }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title;
            string message;
            View view;
            bool cancelable = true;
            IDialogInterfaceOnKeyListener keyListener;
            readonly Dictionary<int, DialogButton> buttons = new Dictionary<int, DialogButton>();

            public Builder(Context context)
            {
                this.context = context;
            }

            /// <summary>
            /// The theme is ignored in this stub, unlike Android, where the dialog is styled with
            /// it.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context)
            {
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetTitle(int titleId) => SetTitle(context.GetString(titleId));

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetMessage(int messageId) => SetMessage(context.GetString(messageId));

            public Builder SetView(View view)
            {
                this.view = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public Builder SetOnKeyListener(IDialogInterfaceOnKeyListener onKeyListener)
            {
                keyListener = onKeyListener;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonPositive, text, handler);
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonPositive, context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNegative, text, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNegative, context.GetString(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNeutral, text, handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNeutral, context.GetString(textId), handler);

            Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons[which] = new DialogButton(text, handler);
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                dialog.SetTitle(title);
                dialog.SetMessage(message);
                dialog.SetCancelable(cancelable);
                if (view != null)
                    dialog.SetContentView(view);
                dialog.OnKeyListener = keyListener;
                foreach (var pair in buttons)
                    dialog.buttons[pair.Key] = pair.Value;
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        public bool Indeterminate { get; set; } = true;
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; private set; }
        public string Text { get; private set; }
        public string Ticker { get; private set; }
        public int SmallIcon { get; private set; }
        public bool AutoCancel { get; private set; }
        public PendingIntent ContentIntent { get; private set; }
        public Style NotificationStyle { get; private set; }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }

            public BigTextStyle BigText(string text)
            {
                Text = text;
                return this;
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetTicker(string text) { notification.Ticker = text; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetStyle(Style style) { notification.NotificationStyle = style; return this; }

            /// <summary>
            /// Every Build call on one builder gives back the same Notification object in this
            /// stub, unlike Android, where each call builds a new notification.
            /// </summary>
            public Notification Build() => notification;
        }
    }

    /// <summary>Posts notifications; the device keeps them in Device.Notifications.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// The id is ignored in this stub, so each call adds one more notification. On Android,
        /// posting a notification with an id that is already showing replaces the earlier one; for
        /// example, two calls with id 0 leave two entries here but one notification there.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (Device.Current.Notifications)
                Device.Current.Notifications.Add(notification);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
    }

    /// <summary>An intent to start later on the app's behalf (from a notification).</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Context context, Intent intent)
        {
            Context = context;
            Intent = intent;
        }

        public Context Context { get; }
        public Intent Intent { get; }

        /// <summary>
        /// The request code and flags are ignored in this stub, so each call makes a new
        /// PendingIntent. On Android, UpdateCurrent reuses a matching pending intent and replaces
        /// its extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

        public void Send() => Context.StartActivity(Intent);
    }

    public enum Importance
    {
        Foreground = 100,
        Visible = 200,
        Service = 300,
        Cached = 400,
        Background = 400,
        Gone = 1000,
    }

    /// <summary>What the device knows of running processes: here, the app's own.</summary>
    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>
        /// The app's process: in the foreground while one of its activities is on the screen
        /// (resumed, or on its way in or out of it, as when its result is handed back).
        /// </summary>
        public IList<RunningAppProcessInfo> RunningAppProcesses
        {
            get
            {
                var device = Device.Current;
                bool foreground;
                lock (device.Activities)
                    foreground = device.Activities.Exists(a => a.LifecycleState == "created" || a.LifecycleState == "started" || a.LifecycleState == "resumed" || a.LifecycleState == "paused");
                return new List<RunningAppProcessInfo>
                {
                    new RunningAppProcessInfo(device.PackageName, foreground ? Importance.Foreground : Importance.Cached),
                };
            }
        }

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public RunningAppProcessInfo(string processName, Importance importance)
            {
                ProcessName = processName;
                Importance = importance;
            }

            public string ProcessName { get; }
            public Importance Importance { get; }
        }
    }
}
