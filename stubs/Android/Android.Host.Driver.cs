// A stand-in of the Android host for running the app on a plain .NET machine: the driver, a
// finger and a pair of eyes for a host program or a test. It reads the screen of a running
// Device as text (the top activity, each shown view by its id name with its text, dialogs,
// menus, scheduled jobs, and the toasts, notifications and intents for other apps since the
// last action) and does what a finger does: tap a view, type into it, answer a dialog, pick a
// menu item, press Back; and what the host delivers: a link from another app, a due job, a
// system broadcast, a page's script. After each action it waits until the app has settled.
// Android.Host is not an Android API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public sealed class Driver
    {
        int toastsSeen;
        int intentsSeen;
        int notificationsSeen;
        int crashesSeen;

        public Driver(Device device)
        {
            Device = device;
        }

        public Device Device { get; }

        /// <summary>How long an action may take to settle (a content build takes a while).</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(120);

        /// <summary>The class name of the activity on top, or null when none of the app's is open.</summary>
        public string ActivityName => Device.TopActivity?.GetType().Name;

        /// <summary>The dialog on top, or null.</summary>
        public Dialog TopDialog
        {
            get
            {
                lock (Device.Dialogs)
                    return Device.Dialogs.LastOrDefault();
            }
        }

        /// <summary>Taps the app's icon in the launcher.</summary>
        public void Launch() => Act(() => Device.LauncherActivity != null || Device.TopActivity != null
            ? Device.Launch
            : throw new InvalidOperationException("The app declares no activity with MainLauncher = true"));

        /// <summary>
        /// Taps the shown view with this id name ("name#2" for the second of that name): the view,
        /// or the nearest parent that takes taps, or the list row it is in, gets the click.
        /// </summary>
        public void Tap(string idName) => Act(() =>
        {
            var view = FindShown(idName);
            if (!view.Enabled)
                throw new InvalidOperationException(idName + " is disabled");
            for (var target = view; target != null; target = target.ParentGroup)
            {
                if (target.HasClickHandlers || target is CompoundButton)
                    return () => target.PerformClick();
                if (target.ParentGroup is ListView list)
                {
                    var position = list.Children.ToList().IndexOf(target);
                    return () => list.PerformItemClick(target, position, position);
                }
            }
            throw new InvalidOperationException("Nothing on the screen takes a tap on " + idName);
        });

        /// <summary>Types text into the shown text field (or search view) with this id name, replacing what was there.</summary>
        public void Type(string idName, string text) => Act(() =>
        {
            var view = FindShown(idName);
            switch (view)
            {
                case Android.Support.V7.Widget.SearchView search:
                    return () =>
                    {
                        search.RequestFocus();
                        search.SetQuery(text, false);
                    };
                case TextView field:
                    return () =>
                    {
                        field.RequestFocus();
                        field.Text = text;
                    };
                default:
                    throw new InvalidOperationException(idName + " takes no text");
            }
        });

        /// <summary>Answers the dialog on top by a button's text, or by ok, cancel or neutral.</summary>
        public void Dialog(string button) => Act(() =>
        {
            var dialog = TopDialog ?? throw new InvalidOperationException("No dialog is shown");
            if (dialog is AlertDialog alert)
            {
                var which = alert.Buttons.Where(b => string.Equals(b.Value.Text, button, StringComparison.OrdinalIgnoreCase)).Select(b => (int?)b.Key).FirstOrDefault();
                switch (button.ToLowerInvariant())
                {
                    case "ok":
                    case "positive":
                        which = which ?? AlertDialog.ButtonPositive;
                        break;
                    case "cancel":
                    case "negative":
                        which = which ?? AlertDialog.ButtonNegative;
                        break;
                    case "neutral":
                        which = which ?? AlertDialog.ButtonNeutral;
                        break;
                }
                if (which != null && alert.Buttons.ContainsKey(which.Value))
                    return () => alert.PerformButtonClick(which.Value);
            }
            if (string.Equals(button, "cancel", StringComparison.OrdinalIgnoreCase) && dialog.Cancelable)
                return dialog.Cancel;
            throw new InvalidOperationException("The dialog has no button " + button);
        });

        /// <summary>
        /// Picks a menu item by its id name: in the popup menu on top, else the top activity's
        /// options menu (home is the toolbar's home button), else its drawer.
        /// </summary>
        public void Menu(string idName) => Act(() =>
        {
            Android.Support.V7.Widget.PopupMenu popup;
            lock (Device.PopupMenus)
                popup = Device.PopupMenus.LastOrDefault();
            var activity = Device.TopActivity ?? throw new InvalidOperationException("No activity of the app is open");
            if (idName == "home" || idName == "android:home")
                return () => Device.SelectOptionsItem(activity, new MenuItem(null, 0, Android.Resource.Id.Home, "home"));
            var id = IdOf(idName);
            if (popup != null)
            {
                if (popup.Menu.FindItem(id) == null)
                    throw new InvalidOperationException("The popup menu has no item " + idName);
                return () => popup.PerformItemClick(id);
            }
            var item = Device.OptionsMenu(activity).FindItem(id);
            if (item != null && item.IsVisible && item.IsEnabled)
            {
                return () =>
                {
                    if (!(item is MenuItem menuItem && menuItem.ClickListener != null && menuItem.ClickListener.OnMenuItemClick(item)))
                        Device.SelectOptionsItem(activity, item);
                };
            }
            var drawer = Views(activity.Window.DecorView, false).OfType<Android.Support.Design.Widget.NavigationView>()
                .FirstOrDefault(n => n.Menu.FindItem(id)?.IsVisible == true);
            if (drawer == null)
                throw new InvalidOperationException("No menu shows an item " + idName);
            return () => drawer.PerformItemSelected(id);
        });

        /// <summary>Presses the Back key.</summary>
        public void Back() => Act(() => Device.PressBack);

        /// <summary>Runs the scheduled job with this tag now, as the job dispatcher would when its time comes.</summary>
        public void RunJob(string tag) => Act(() =>
        {
            Firebase.JobDispatcher.Job job;
            lock (Device.Jobs)
                job = Device.Jobs.FirstOrDefault(j => j.Tag == tag) ?? throw new InvalidOperationException("No job is scheduled with the tag " + tag);
            return () => Device.RunJob(job);
        });

        /// <summary>Opens a link as another app would (Device.OpenLink).</summary>
        public void OpenLink(string url) => Act(() => () => Device.OpenLink(url));

        /// <summary>Sends a system broadcast with this action, such as android.intent.action.BOOT_COMPLETED.</summary>
        public void Broadcast(string action) => Act(() => () => Device.SendBroadcast(null, new Android.Content.Intent(action), false));

        /// <summary>Runs a script of the page in the shown web view, as the page itself would.</summary>
        public void RunPageScript(string script) => Act(() =>
        {
            var page = Roots().SelectMany(r => Views(r, true)).OfType<Android.Webkit.WebView>().FirstOrDefault()
                ?? throw new InvalidOperationException("No web view is shown");
            return () => page.EvaluateJavascript(script, null);
        });

        /// <summary>
        /// Does one typed action: tap ID, type ID TEXT, dialog BUTTON, menu ID, back, link URL,
        /// job TAG, broadcast ACTION, page SCRIPT. An empty line or one starting with # does nothing.
        /// </summary>
        public void Perform(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                return;
            var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0].ToLowerInvariant())
            {
                case "tap" when parts.Length == 2:
                    Tap(parts[1]);
                    break;
                case "type" when parts.Length >= 2:
                    Type(parts[1], parts.Length == 3 ? parts[2] : string.Empty);
                    break;
                case "dialog" when parts.Length >= 2:
                    Dialog(line.Substring(parts[0].Length).Trim());
                    break;
                case "menu" when parts.Length == 2:
                    Menu(parts[1]);
                    break;
                case "back" when parts.Length == 1:
                    Back();
                    break;
                case "link" when parts.Length == 2:
                    OpenLink(parts[1]);
                    break;
                case "job" when parts.Length == 2:
                    RunJob(parts[1]);
                    break;
                case "broadcast" when parts.Length == 2:
                    Broadcast(parts[1]);
                    break;
                case "page" when parts.Length >= 2:
                    RunPageScript(line.Substring(parts[0].Length).Trim());
                    break;
                default:
                    throw new FormatException("Actions: tap <id>, type <id> <text>, dialog <button|ok|cancel>, menu <item id>, back, link <url>, job <tag>, broadcast <action>, page <script>");
            }
        }

        /// <summary>Waits until the app has settled; throws when it does not in time, or when it crashed.</summary>
        public void Settle()
        {
            if (!Device.WaitUntilIdle(Timeout))
                throw new TimeoutException("The app did not settle within " + Timeout.TotalSeconds + " s; still busy with " + (Device.BusyWith() ?? "messages on the UI thread"));
            var crashes = Device.Crashes;
            if (crashes.Count > crashesSeen)
            {
                var crash = crashes[crashesSeen];
                crashesSeen = crashes.Count;
                throw new AppCrashedException(crash);
            }
        }

        /// <summary>The first shown view with this id name ("name#2" for the second), or null.</summary>
        public View Find(string idName) => Device.Run(() => FindShownOrNull(idName));

        public T Find<T>(string idName) where T : View => Find(idName) as T;

        /// <summary>
        /// One action: on the UI thread the driver finds what the finger aims at (what goes wrong
        /// there is the driver's error, thrown here), then the touch itself is queued on the UI
        /// thread as an input event (what the app throws there is a crash), and the app settles.
        /// </summary>
        void Act(Func<Action> aim)
        {
            var touch = Device.Run(aim);
            lock (Device.Toasts)
                toastsSeen = Device.Toasts.Count;
            lock (Device.ExternalIntents)
                intentsSeen = Device.ExternalIntents.Count;
            lock (Device.Notifications)
                notificationsSeen = Device.Notifications.Count;
            Device.Post(touch);
            Settle();
        }

        int IdOf(string idName)
        {
            var table = Device.ResourceTable;
            var id = idName.StartsWith("android:", StringComparison.Ordinal)
                ? table.Resolve("@android:id/" + idName.Substring("android:".Length))
                : table.GetId("id", idName);
            if (id == 0)
                throw new ArgumentException("The app has no id named " + idName);
            return id;
        }

        View FindShown(string idName) => FindShownOrNull(idName) ?? throw new InvalidOperationException("No view " + idName + " is shown");

        View FindShownOrNull(string idName)
        {
            var index = 1;
            var hash = idName.LastIndexOf('#');
            if (hash > 0 && int.TryParse(idName.Substring(hash + 1), out var n))
            {
                index = n;
                idName = idName.Substring(0, hash);
            }
            var id = IdOf(idName);
            return Roots().SelectMany(r => Views(r, true)).Where(v => v.Id == id).Skip(index - 1).FirstOrDefault();
        }

        /// <summary>What a finger can reach: the dialog on top (dialogs are modal), else the top activity's window.</summary>
        IEnumerable<View> Roots()
        {
            var dialog = TopDialog;
            if (dialog != null)
                return dialog.ContentView == null ? Enumerable.Empty<View>() : new[] { dialog.ContentView };
            var activity = Device.TopActivity;
            return activity == null ? Enumerable.Empty<View>() : new[] { (View)activity.Window.DecorView };
        }

        /// <summary>The views of a tree in order; with shownOnly, those hidden (or in a closed drawer) and their children are left out.</summary>
        static IEnumerable<View> Views(View root, bool shownOnly)
        {
            if (shownOnly && root.Visibility != ViewStates.Visible)
                yield break;
            yield return root;
            if (!(root is ViewGroup group))
                yield break;
            var drawer = group as Android.Support.V4.Widget.DrawerLayout;
            for (var i = 0; i < group.ChildCount; i++)
            {
                if (shownOnly && drawer != null && !drawer.IsOpen && i == group.ChildCount - 1 && i > 0)
                    continue;
                foreach (var view in Views(group.GetChildAt(i), shownOnly))
                    yield return view;
            }
        }

        /// <summary>
        /// The screen as text: the top activity (and its title), each shown view that has an id
        /// name, as "id: text", the options menu, the drawer's items, shown dialogs and popup
        /// menus, the scheduled jobs' tags, and the toasts, notifications, intents for other apps
        /// and crashes since the last action.
        /// </summary>
        public string Screen() => Device.Run(() =>
        {
            var text = new StringBuilder();
            var activity = Device.TopActivity;
            if (activity == null)
            {
                text.AppendLine("== (no activity of the app is open) ==");
            }
            else
            {
                var title = (activity as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar?.Title;
                text.AppendLine("== " + activity.GetType().Name + (string.IsNullOrEmpty(title) ? string.Empty : " \"" + title + "\"") + " ==");
                foreach (var view in Views(activity.Window.DecorView, true))
                    Describe(text, view, "");
                var options = Device.OptionsMenu(activity);
                var items = Enumerable.Range(0, options.Size()).Select(options.GetItem).Where(i => i.IsVisible).ToList();
                if (items.Count > 0)
                    text.AppendLine("[menu] " + string.Join(", ", items.Select(ItemText)));
                foreach (var navigation in Views(activity.Window.DecorView, false).OfType<Android.Support.Design.Widget.NavigationView>())
                {
                    var open = (navigation.ParentGroup as Android.Support.V4.Widget.DrawerLayout)?.IsOpen ?? true;
                    var menu = (Android.Views.Menu)navigation.Menu;
                    text.AppendLine("[drawer" + (open ? "" : ", closed") + "] " + string.Join(", ", menu.Items.Where(i => i.IsVisible).Select(ItemText)));
                }
            }
            List<Dialog> dialogs;
            lock (Device.Dialogs)
                dialogs = Device.Dialogs.ToList();
            foreach (var dialog in dialogs)
            {
                text.AppendLine("[dialog]" + (string.IsNullOrEmpty(dialog.Title) ? "" : " " + dialog.Title));
                if (dialog is AlertDialog alert && !string.IsNullOrEmpty(alert.Message))
                    text.AppendLine("  " + OneLine(alert.Message));
                if (dialog.ContentView != null)
                {
                    foreach (var view in Views(dialog.ContentView, true))
                        Describe(text, view, "  ");
                }
                if (dialog is AlertDialog withButtons && withButtons.Buttons.Count > 0)
                    text.AppendLine("  buttons: " + string.Join(" | ", withButtons.Buttons.OrderBy(b => b.Key).Select(b => b.Value.Text)));
            }
            lock (Device.PopupMenus)
            {
                foreach (var popup in Device.PopupMenus)
                    text.AppendLine("[popup] " + string.Join(", ", ((Android.Views.Menu)popup.Menu).Items.Where(i => i.IsVisible).Select(ItemText)));
            }
            lock (Device.Jobs)
            {
                if (Device.Jobs.Count > 0)
                    text.AppendLine("[jobs] " + string.Join(", ", Device.Jobs.Select(j => j.Tag)));
            }
            lock (Device.Toasts)
            {
                foreach (var toast in Device.Toasts.Skip(toastsSeen))
                    text.AppendLine("[toast] " + OneLine(toast.Text));
            }
            lock (Device.Notifications)
            {
                foreach (var notification in Device.Notifications.Skip(notificationsSeen))
                    text.AppendLine("[notification] " + notification.Title + ": " + OneLine(notification.Text));
            }
            lock (Device.ExternalIntents)
            {
                foreach (var intent in Device.ExternalIntents.Skip(intentsSeen))
                    text.AppendLine("[intent] " + intent + Extras(intent));
            }
            return text.ToString();
        });

        void Describe(StringBuilder text, View view, string indent)
        {
            var name = view.Id == View.NoId ? null : Device.ResourceTable.GetName(view.Id);
            var value = view is TextView field ? field.Text : (view as Android.Support.V7.Widget.SearchView)?.Query;
            if (name == null && string.IsNullOrEmpty(value))
                return;
            var line = new StringBuilder(indent).Append(name ?? "-");
            if (view is CompoundButton button)
                line.Append(button.Checked ? " [x]" : " [ ]");
            if (view.ParentGroup is ListView list && list.ChoiceMode != ChoiceMode.None)
                line.Append(list.IsItemChecked(list.Children.ToList().IndexOf(view)) ? " [x]" : " [ ]");
            if (view is EditText || view is Android.Support.V7.Widget.SearchView)
            {
                line.Append(": [").Append(OneLine(value)).Append(']');
                var hint = (view as TextView)?.Hint;
                if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(hint))
                    line.Append(" (").Append(hint).Append(')');
            }
            else if (!string.IsNullOrEmpty(value))
            {
                line.Append(": ").Append(OneLine(value));
            }
            if (view is Android.Support.Design.Widget.TextInputLayout layout && !string.IsNullOrEmpty(layout.Error))
                line.Append(" (error: ").Append(layout.Error).Append(')');
            if (!view.Enabled)
                line.Append(" (disabled)");
            text.AppendLine(line.ToString());
        }

        string ItemText(IMenuItem item)
        {
            var name = Device.ResourceTable.GetName(item.ItemId) ?? item.ItemId.ToString();
            return name + " (" + item.Title + ")";
        }

        static string Extras(Android.Content.Intent intent)
        {
            var extras = intent.Extras;
            if (extras == null)
                return string.Empty;
            return " " + string.Join(" ", extras.KeySet().Select(k => k + "=" + Extra(extras, k)));
        }

        /// <summary>An extra's value: a string array's items, an intent with its extras, else the value.</summary>
        static string Extra(Android.OS.Bundle extras, string key)
        {
            if (extras.GetStringArray(key) is string[] items)
                return "[" + string.Join(", ", items.Select(OneLine)) + "]";
            if (extras.GetParcelable(key) is Android.Content.Intent inner)
                return "(" + inner + Extras(inner) + ")";
            return OneLine(extras.Get(key)?.ToString());
        }

        static string OneLine(string value)
        {
            value = (value ?? string.Empty).Replace("\r", "").Replace('\n', ' ').Trim();
            return value.Length > 120 ? value.Substring(0, 117) + "..." : value;
        }
    }

    /// <summary>The app let an exception through on the UI thread (on Android it would have stopped).</summary>
    public sealed class AppCrashedException : Exception
    {
        public AppCrashedException(Exception crash) : base("The app crashed: " + crash.GetType().Name + ": " + crash.Message, crash)
        {
        }
    }
}
