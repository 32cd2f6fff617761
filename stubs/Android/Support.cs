// A stand-in of the Android host for running the app on a plain .NET machine: the Android support
// libraries (v4 fragments, content and widgets; v7 app compat, RecyclerView, toolbar, search view,
// popup menu; design widgets), replacing the Xamarin.Android.Support packages. Only the members
// the app calls are here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    /// <summary>
    /// A part of an activity's screen with its own lifecycle. The fragment manager attaches it and
    /// drives its lifecycle (the Perform* members); the app overrides the On* members.
    /// </summary>
    public class Fragment : Java.Lang.Object
    {
        FragmentManager childFragmentManager;

        public Fragment()
        {
        }

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public Bundle Arguments { get; set; }
        public FragmentManager FragmentManager { get; internal set; }
        public FragmentManager ChildFragmentManager => childFragmentManager ?? (childFragmentManager = new FragmentManager(Activity, this));
        internal FragmentManager ChildFragmentManagerIfMade => childFragmentManager;
        public Fragment ParentFragment => FragmentManager?.Parent;
        public Resources Resources => (Activity ?? (Context)Device.Current.Application)?.Resources ?? Device.Current.Resources;
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public View View { get; internal set; }
        public bool RetainInstance { get; set; }
        public bool HasOptionsMenu { get; set; }
        public bool IsAdded => Activity != null && !IsRemoving;
        public bool IsRemoving { get; internal set; }
        public bool IsDetached { get; internal set; }
        public bool IsHidden { get; internal set; }
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;
        public bool IsResumed => LifecycleState == "resumed";

        /// <summary>The state the fragment has reached: attached, created, view-created, started, resumed, ...</summary>
        public string LifecycleState { get; private set; } = "initialized";

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        /// <summary>
        /// With no activity attached this throws NullReferenceException. The support library throws
        /// IllegalStateException there.
        /// </summary>
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        /// <summary>
        /// Hands the request code straight to the activity. The support library marks the request
        /// code so that the result is routed back to this fragment's OnActivityResult.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        // The fragment manager drives the lifecycle through these.
        internal void PerformAttach(FragmentActivity activity, FragmentManager manager)
        {
            Activity = activity;
            FragmentManager = manager;
            Enter("attached", () => OnAttach(activity));
        }

        internal void PerformCreate(Bundle savedInstanceState) => Enter("created", () => OnCreate(savedInstanceState));
        /// <summary>Makes the view and, as the support library does, places it in its container before OnViewCreated.</summary>
        internal View PerformCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View = OnCreateView(inflater, container, savedInstanceState);
            LifecycleState = "view-created";
            if (View != null)
            {
                if (container != null && View.Parent == null)
                    container.AddView(View);
                OnViewCreated(View, savedInstanceState);
            }
            return View;
        }

        internal void PerformActivityCreated(Bundle savedInstanceState) => Enter("activity-created", () => OnActivityCreated(savedInstanceState));
        internal void PerformStart() => Enter("started", OnStart);
        internal void PerformResume() => Enter("resumed", OnResume);
        internal void PerformPause() => Enter("paused", OnPause);
        internal void PerformStop() => Enter("stopped", OnStop);

        internal void PerformDestroyView()
        {
            Enter("view-destroyed", OnDestroyView);
            View = null;
        }

        internal void PerformDestroy() => Enter("destroyed", OnDestroy);

        internal void PerformDetach()
        {
            Enter("detached", OnDetach);
            Activity = null;
        }

        void Enter(string state, Action callback)
        {
            LifecycleState = state;
            callback();
        }
    }

    /// <summary>A fragment that shows a dialog; the dialog comes from OnCreateDialog.</summary>
    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; internal set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag)
        {
            var transaction = manager.BeginTransaction();
            transaction.Add(this, tag);
            transaction.Commit();
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            transaction.Add(this, tag);
            return transaction.Commit();
        }

        /// <summary>
        /// Always removes the fragment in a new transaction. The support library pops the back
        /// stack up to this dialog's entry when Show committed it with AddToBackStack.
        /// </summary>
        public void Dismiss()
        {
            Dialog?.Dismiss();
            if (FragmentManager != null && IsAdded)
            {
                var transaction = FragmentManager.BeginTransaction();
                transaction.Remove(this);
                transaction.Commit();
            }
        }
    }

    /// <summary>A fragment that shows a list (the framework list view, id list) from an adapter.</summary>
    public class ListFragment : Fragment
    {
        /// <summary>
        /// Only stored here; nothing hands it to ListView. The support library's setter puts the
        /// adapter on the list. Its default OnCreateView also builds that list, while this one
        /// returns null, so ListView is null unless the app's layout has the list id.
        /// </summary>
        public IListAdapter ListAdapter { get; set; }

        public ListView ListView => View?.FindViewById<ListView>(Android.Resource.Id.List);

        /// <summary>As Android's does, hands a tap on a row of its list to OnListItemClick.</summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var list = ListView;
            if (list != null)
                list.ItemClick += (sender, e) => OnListItemClick(list, e.View, e.Position, e.Id);
        }

        public virtual void OnListItemClick(ListView l, View v, int position, long id)
        {
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager supportFragmentManager;

        public FragmentManager SupportFragmentManager => supportFragmentManager ?? (supportFragmentManager = new FragmentManager(this, null));

        /// <summary>Back pops the fragment back stack first, then finishes.</summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
                base.OnBackPressed();
        }
    }

    /// <summary>
    /// Keeps an activity's (or a fragment's) fragments and back stack. Committed transactions are
    /// queued and run on the UI thread's looper.
    /// </summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> added = new List<Fragment>();
        readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        readonly List<Action> pending = new List<Action>();
        readonly List<IOnBackStackChangedListener> backStackChangedListeners = new List<IOnBackStackChangedListener>();

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            Activity = activity;
            Parent = parent;
        }

        public FragmentActivity Activity { get; }
        public Fragment Parent { get; }

        public IList<Fragment> Fragments => added.ToList();

        public int BackStackEntryCount => backStack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>
        /// Looks only among added fragments. The support library also searches active fragments,
        /// such as those removed but kept on the back stack.
        /// </summary>
        public Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag);

        public Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.Id == id);

        public void AddOnBackStackChangedListener(IOnBackStackChangedListener listener) => backStackChangedListeners.Add(listener);

        public void RemoveOnBackStackChangedListener(IOnBackStackChangedListener listener) => backStackChangedListeners.Remove(listener);

        internal int Enqueue(FragmentTransaction transaction)
        {
            Post(() =>
            {
                transaction.Run(this, false);
                if (transaction.AddToBackStackRequested)
                {
                    backStack.Add(transaction);
                    NotifyBackStackChanged();
                }
            });
            return transaction.AddToBackStackRequested ? backStack.Count : -1;
        }

        /// <summary>Queues a commit or a pop, to run in the order asked on the UI thread's looper.</summary>
        void Post(Action operation)
        {
            lock (pending)
                pending.Add(operation);
            Looper.MainLooper.Post(() => ExecutePendingTransactions());
        }

        /// <summary>Runs the queued commits and pops now; returns whether there were any.</summary>
        public bool ExecutePendingTransactions()
        {
            var ran = false;
            while (true)
            {
                Action next;
                lock (pending)
                {
                    if (pending.Count == 0)
                        return ran;
                    next = pending[0];
                    pending.RemoveAt(0);
                }
                ran = true;
                next();
            }
        }

        public void PopBackStack() => Post(() => Pop());

        /// <summary>Runs what is queued, then reverses the last transaction added to the back stack; false when it is empty.</summary>
        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            return Pop();
        }

        bool Pop()
        {
            if (backStack.Count == 0)
                return false;
            var last = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            last.Run(this, true);
            NotifyBackStackChanged();
            return true;
        }

        void NotifyBackStackChanged()
        {
            foreach (var listener in backStackChangedListeners.ToList())
                listener.OnBackStackChanged();
        }

        internal void AddFragment(Fragment fragment, int containerViewId, string tag)
        {
            fragment.Tag = tag ?? fragment.Tag;
            fragment.Id = containerViewId;
            fragment.IsRemoving = false;
            if (!added.Contains(fragment))
                added.Add(fragment);
            FragmentHost.Attach(this, fragment);
        }

        internal void RemoveFragment(Fragment fragment, bool keptOnBackStack)
        {
            if (!added.Remove(fragment))
                return;
            fragment.IsRemoving = true;
            FragmentHost.Detach(this, fragment, keptOnBackStack);
        }

        internal IEnumerable<Fragment> InContainer(int containerViewId) => added.Where(f => f.Id == containerViewId && containerViewId != 0).ToList();

        public interface IOnBackStackChangedListener
        {
            void OnBackStackChanged();
        }
    }

    /// <summary>A set of fragment operations committed together (and undone together on back).</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitNone = 0;
        public const int TransitFragmentOpen = 4097;
        public const int TransitFragmentClose = 8194;
        public const int TransitFragmentFade = 4099;

        readonly FragmentManager manager;
        readonly List<Op> ops = new List<Op>();
        bool committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public bool AddToBackStackRequested { get; private set; }
        public string BackStackName { get; private set; }
        public int Transition { get; private set; }

        public FragmentTransaction Add(Fragment fragment, string tag) => Push(OpKind.Add, 0, fragment, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Push(OpKind.Add, containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Push(OpKind.Add, containerViewId, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Push(OpKind.Replace, containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Push(OpKind.Replace, containerViewId, fragment, tag);
        public FragmentTransaction Remove(Fragment fragment) => Push(OpKind.Remove, 0, fragment, null);

        public FragmentTransaction AddToBackStack(string name)
        {
            AddToBackStackRequested = true;
            BackStackName = name;
            return this;
        }

        public FragmentTransaction SetTransition(int transit)
        {
            Transition = transit;
            return this;
        }

        public int Commit()
        {
            // A second commit throws IllegalArgumentException here, where the support library
            // throws IllegalStateException.
            if (committed)
                throw new Java.Lang.IllegalArgumentException("commit already called");
            committed = true;
            return manager.Enqueue(this);
        }

        public int CommitAllowingStateLoss() => Commit();

        FragmentTransaction Push(OpKind kind, int container, Fragment fragment, string tag)
        {
            ops.Add(new Op { Kind = kind, Container = container, Fragment = fragment, Tag = tag });
            return this;
        }

        /// <summary>Applies the operations, or undoes them (popping the back stack).</summary>
        internal void Run(FragmentManager fm, bool reverse)
        {
            if (!reverse)
            {
                foreach (var op in ops)
                {
                    switch (op.Kind)
                    {
                        case OpKind.Add:
                            fm.AddFragment(op.Fragment, op.Container, op.Tag);
                            break;
                        case OpKind.Replace:
                            op.Replaced = fm.InContainer(op.Container).Where(f => f != op.Fragment).ToList();
                            foreach (var old in op.Replaced)
                                fm.RemoveFragment(old, AddToBackStackRequested);
                            fm.AddFragment(op.Fragment, op.Container, op.Tag);
                            break;
                        case OpKind.Remove:
                            op.Container = op.Fragment.Id;
                            fm.RemoveFragment(op.Fragment, AddToBackStackRequested);
                            break;
                    }
                }
                return;
            }
            foreach (var op in Enumerable.Reverse(ops))
            {
                switch (op.Kind)
                {
                    case OpKind.Add:
                        fm.RemoveFragment(op.Fragment, false);
                        break;
                    case OpKind.Replace:
                        fm.RemoveFragment(op.Fragment, false);
                        foreach (var old in op.Replaced ?? new List<Fragment>())
                            fm.AddFragment(old, op.Container, old.Tag);
                        break;
                    case OpKind.Remove:
                        fm.AddFragment(op.Fragment, op.Container, op.Fragment.Tag);
                        break;
                }
            }
        }

        enum OpKind
        {
            Add,
            Replace,
            Remove,
        }

        sealed class Op
        {
            public OpKind Kind;
            public int Container;
            public Fragment Fragment;
            public string Tag;
            public List<Fragment> Replaced;
        }
    }

    /// <summary>
    /// Where the fragment manager meets the running device: attaching a fragment runs its lifecycle
    /// up to its activity's state and places its view in its container; detaching takes it down.
    /// </summary>
    static class FragmentHost
    {
        internal static void Attach(FragmentManager fm, Fragment fragment)
        {
            Device.Current.AttachFragment(fm, fragment);
        }

        internal static void Detach(FragmentManager fm, Fragment fragment, bool keptOnBackStack)
        {
            Device.Current.DetachFragment(fm, fragment, keptOnBackStack);
        }
    }

    /// <summary>Gives a view pager its pages as fragments.</summary>
    public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm)
        {
            FragmentManager = fm;
        }

        public FragmentManager FragmentManager { get; }

        public abstract Fragment GetItem(int position);

        /// <summary>The page shown goes into the pager, in place of the one before, as a fragment of this manager.</summary>
        internal override void ShowPage(Android.Support.V4.View.ViewPager pager, int position)
        {
            FragmentManager.BeginTransaction().Replace(pager.Id, GetItem(position)).CommitAllowingStateLoss();
        }
    }

    public static class NavUtils
    {
        /// <summary>An intent for the activity's declared parent ([Activity(ParentActivity = ...)]), or null.</summary>
        public static Intent GetParentActivityIntent(Android.App.Activity sourceActivity)
        {
            var parent = sourceActivity.GetType().GetCustomAttributes<ActivityAttribute>(true).Select(a => a.ParentActivity).FirstOrDefault(t => t != null);
            return parent == null ? null : new Intent(sourceActivity, parent);
        }

        public static bool ShouldUpRecreateTask(Android.App.Activity sourceActivity, Intent targetIntent) => sourceActivity.ShouldUpRecreateTask(targetIntent);

        /// <summary>Goes up to the parent: back to it if it is on the stack, else starts it; finishes the source.</summary>
        public static void NavigateUpTo(Android.App.Activity sourceActivity, Intent upIntent)
        {
            upIntent.AddFlags(ActivityFlags.ClearTop);
            sourceActivity.StartActivity(upIntent);
            sourceActivity.Finish();
        }
    }

    public class TaskStackBuilder : Java.Lang.Object
    {
        readonly Context context;
        readonly List<Intent> intents = new List<Intent>();

        TaskStackBuilder(Context context)
        {
            this.context = context;
        }

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);

        /// <summary>Adds the intent after the chain of its declared parents.</summary>
        public TaskStackBuilder AddNextIntentWithParentStack(Intent nextIntent)
        {
            var chain = new List<Intent> { nextIntent };
            var type = nextIntent.Component?.Type;
            while (type != null)
            {
                var parent = type.GetCustomAttributes<ActivityAttribute>(true).Select(a => a.ParentActivity).FirstOrDefault(t => t != null);
                if (parent == null || chain.Any(i => i.Component?.Type == parent))
                    break;
                chain.Insert(0, new Intent(context, parent));
                type = parent;
            }
            intents.AddRange(chain);
            return this;
        }

        /// <summary>
        /// Starts the intents one by one, and the first gets NewTask and ClearTop. The support
        /// library starts them together, gives the first NewTask, ClearTask and TaskOnHome, and
        /// throws when no intent was added; an empty builder does nothing here.
        /// </summary>
        public void StartActivities()
        {
            for (var i = 0; i < intents.Count; i++)
            {
                if (i == 0)
                    intents[i].AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                context.StartActivity(intents[i]);
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    using View = Android.Views.View;

    public static class ContextCompat
    {
        /// <summary>
        /// Builds a single-colour list from the colour resource, so state-dependent colours of a
        /// color-state-list resource are lost. ContextCompat loads the whole list.
        /// </summary>
        public static ColorStateList GetColorStateList(Context context, int id) => ColorStateList.ValueOf(context.Resources.GetColor(id));

        public static Android.Graphics.Color GetColor(Context context, int id) => context.Resources.GetColor(id);

        public static Drawable GetDrawable(Context context, int id) => new ResourceDrawable(id);
    }

    public static class FileProvider
    {
        /// <summary>A content uri for a file under the authority: content://authority/files/name.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (string.IsNullOrEmpty(authority))
                throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            // The path is always files/ plus the file name, whatever folder the file is in, and
            // only an empty authority is refused. FileProvider maps the file through its
            // configured paths and throws for any authority with no registered provider.
            return Android.Net.Uri.Parse("content://" + authority + "/files/" + Android.Net.Uri.Encode(file.Name));
        }
    }

    /// <summary>Broadcasts inside the app only.</summary>
    public class LocalBroadcastManager : Java.Lang.Object
    {
        static readonly LocalBroadcastManager instance = new LocalBroadcastManager();

        public static LocalBroadcastManager GetInstance(Context context) => instance;

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Device.Current.RegisterReceiver(receiver, filter, true);

        public void UnregisterReceiver(BroadcastReceiver receiver) => Device.Current.UnregisterReceiver(receiver, true);

        /// <summary>
        /// Returns true even when no receiver matches. LocalBroadcastManager returns false in that
        /// case.
        /// </summary>
        public bool SendBroadcast(Intent intent)
        {
            Device.Current.SendBroadcast(null, intent, true);
            return true;
        }
    }
}

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public event EventHandler DataSetChanged;

        public abstract int Count { get; }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>Puts the page at this position in the pager (the one page the stand-in shows).</summary>
        internal virtual void ShowPage(ViewPager pager, int position)
        {
        }
    }

    public class ViewPager : ViewGroup
    {
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        PagerAdapter adapter;
        int currentItem;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                currentItem = 0;
                if (adapter != null && adapter.Count > 0)
                    adapter.ShowPage(this, 0);
                AdapterChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Raised when a new adapter is set, for whoever shows its pages.</summary>
        public event EventHandler AdapterChanged;

        public int CurrentItem
        {
            get => currentItem;
            set
            {
                // The value is neither clamped to 0 to Count - 1 nor refused without an adapter.
                // ViewPager clamps it and ignores the call while it has no adapter or no pages.
                // OnPageScrolled and OnPageScrollStateChanged are never raised here.
                if (currentItem == value)
                    return;
                currentItem = value;
                adapter?.ShowPage(this, value);
                foreach (var l in listeners.ToList())
                    l.OnPageSelected(value);
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => listeners.Remove(listener);

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    /// <summary>A layout with a drawer that opens from the start edge.</summary>
    public class DrawerLayout : ViewGroup
    {
        IDrawerListener listener;

        public DrawerLayout(Context context) : base(context)
        {
        }

        public DrawerLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Ignores gravity and reports the single open flag. DrawerLayout checks the drawer at that
        /// gravity.
        /// </summary>
        public bool IsDrawerOpen(int gravity) => IsOpen;

        public void SetDrawerListener(IDrawerListener listener) => this.listener = listener;

        /// <summary>
        /// Replaces the one listener. DrawerLayout keeps a list, so a second listener silently
        /// drops the first here.
        /// </summary>
        public void AddDrawerListener(IDrawerListener listener) => this.listener = listener;

        public void OpenDrawer(int gravity)
        {
            if (IsOpen)
                return;
            IsOpen = true;
            // Reports only the idle state (0) and no OnDrawerSlide. DrawerLayout moves through
            // dragging or settling to idle while it animates.
            listener?.OnDrawerStateChanged(0);
            // Takes the last child as the drawer. DrawerLayout picks the child by its
            // layout_gravity.
            listener?.OnDrawerOpened(GetChildAt(ChildCount - 1));
        }

        public void CloseDrawer(int gravity)
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            listener?.OnDrawerStateChanged(0);
            listener?.OnDrawerClosed(GetChildAt(ChildCount - 1));
        }

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}

namespace Android.Support.V7.App
{
    using View = Android.Views.View;

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        /// <summary>The toolbar becomes the action bar, showing the activity's title unless it has its own.</summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            if (toolbar != null && toolbar.Title == null)
                toolbar.Title = Title;
            SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
        }

        /// <summary>Up goes to the declared parent activity; false when there is none.</summary>
        public virtual bool OnSupportNavigateUp()
        {
            var upIntent = Android.Support.V4.App.NavUtils.GetParentActivityIntent(this);
            if (upIntent == null)
                return false;
            if (Android.Support.V4.App.NavUtils.ShouldUpRecreateTask(this, upIntent))
            {
                Android.Support.V4.App.TaskStackBuilder.Create(this).AddNextIntentWithParentStack(upIntent).StartActivities();
                // Finishes only this activity. AppCompatActivity calls finishAffinity and falls
                // back to finish.
                Finish();
            }
            else
            {
                Android.Support.V4.App.NavUtils.NavigateUpTo(this, upIntent);
            }
            return true;
        }
    }

    /// <summary>The bar at the top of an activity, over its toolbar.</summary>
    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            Toolbar = toolbar;
        }

        public Android.Support.V7.Widget.Toolbar Toolbar { get; }

        public string Title
        {
            get => Toolbar.Title;
            set => Toolbar.Title = value;
        }

        public Java.Lang.ICharSequence TitleFormatted
        {
            get => Title == null ? null : new Java.Lang.String(Title);
            set => Title = value?.ToString();
        }

        public bool DisplayHomeAsUpEnabled { get; private set; }
        public bool HomeButtonEnabled { get; private set; }
        public int HomeAsUpIndicator { get; private set; }
        public Drawable BackgroundDrawable { get; private set; }
        public bool IsShowing { get; private set; } = true;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
        public void SetHomeButtonEnabled(bool enabled) => HomeButtonEnabled = enabled;
        public void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = resId;
        public void SetBackgroundDrawable(Drawable d) => BackgroundDrawable = d;
        public void Show() => IsShowing = true;
        public void Hide() => IsShowing = false;
    }

    /// <summary>Ties the home button to a drawer: with the indicator enabled, home opens or closes it.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly Android.Support.V4.Widget.DrawerLayout drawerLayout;

        /// <summary>
        /// The activity and the two description resources are ignored here; the support class uses
        /// them for the indicator and accessibility text.
        /// </summary>
        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;
        }

        public bool DrawerIndicatorEnabled { get; set; } = true;

        /// <summary>
        /// Does nothing here; the support class draws the indicator to match the drawer's state.
        /// </summary>
        public void SyncState()
        {
        }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == null || item.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled)
                return false;
            if (drawerLayout.IsOpen)
                drawerLayout.CloseDrawer((int)GravityFlags.Start);
            else
                drawerLayout.OpenDrawer((int)GravityFlags.Start);
            return true;
        }

        public virtual void OnDrawerOpened(View drawerView)
        {
        }

        public virtual void OnDrawerClosed(View drawerView)
        {
        }

        public virtual void OnDrawerSlide(View drawerView, float slideOffset)
        {
        }

        public virtual void OnDrawerStateChanged(int newState)
        {
        }
    }
}

namespace Android.Support.V7.View.Menu
{
    using View = Android.Views.View;

    /// <summary>Named by the app's imports only.</summary>
    public class MenuBuilder : Android.Views.Menu
    {
        public MenuBuilder(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.V7.Widget
{
    using View = Android.Views.View;

    /// <summary>
    /// A list of item views from an adapter. Each time the adapter is set or its data changes, the
    /// adapter's items are bound again (see Rebind).
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        LayoutManager layoutManager;
        readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        readonly List<ViewHolder> holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool HasFixedSize { get; set; }
        public IReadOnlyList<ItemDecoration> ItemDecorations => decorations;

        /// <summary>The holders of the items shown, in adapter order.</summary>
        public IReadOnlyList<ViewHolder> ViewHolders => holders;

        public Adapter GetAdapter() => adapter;

        public void SetAdapter(Adapter adapter) => SwapAdapter(adapter, true);

        /// <summary>
        /// The second argument is ignored: views are always cleared and rebuilt on the next layout
        /// pass.
        /// </summary>
        public void SwapAdapter(Adapter adapter, bool removeAndRecycleExistingViews)
        {
            this.adapter?.Detach(this);
            this.adapter = adapter;
            adapter?.Attach(this);
            Rebind();
        }

        public LayoutManager GetLayoutManager() => layoutManager;

        public void SetLayoutManager(LayoutManager layout) => layoutManager = layout;

        public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);

        /// <summary>
        /// Asks for a layout pass, which creates and binds a holder for every item of the adapter
        /// on the UI thread after the message that asked, as a device lays out after it.
        /// </summary>
        public void Rebind()
        {
            if (layoutRequested)
                return;
            layoutRequested = true;
            Looper.MainLooper.Post(Layout);
        }

        bool layoutRequested;

        /// <summary>
        /// Runs whether or not a layout manager is set, and makes a fresh holder for every item
        /// with no recycling. RecyclerView skips layout with no layout manager and binds only the
        /// items in view, reusing holders.
        /// </summary>
        void Layout()
        {
            layoutRequested = false;
            RemoveAllViews();
            holders.Clear();
            if (adapter == null)
                return;
            for (var position = 0; position < adapter.ItemCount; position++)
            {
                var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(position));
                holder.Position = position;
                adapter.OnBindViewHolder(holder, position);
                holders.Add(holder);
                if (holder.ItemView.Parent == null)
                    AddView(holder.ItemView);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<RecyclerView> attached = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => -1;

            internal void Attach(RecyclerView view) => attached.Add(view);
            internal void Detach(RecyclerView view) => attached.Remove(view);

            public void NotifyDataSetChanged() => Changed();
            /// <summary>
            /// Like each per-item notification here, this rebinds the whole list, where
            /// RecyclerView updates only the named items.
            /// </summary>
            public void NotifyItemChanged(int position) => Changed();
            public void NotifyItemInserted(int position) => Changed();
            public void NotifyItemRemoved(int position) => Changed();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Changed();

            void Changed()
            {
                foreach (var view in attached.ToList())
                    view.Rebind();
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            public const int NoPosition = -1;

            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            public View ItemView { get; }

            internal int Position { get; set; } = NoPosition;

            public int AdapterPosition => Position;
            public int LayoutPosition => Position;
            /// <summary>
            /// Always NoPosition here; RecyclerView gives the earlier position during item changes.
            /// </summary>
            public int OldPosition => NoPosition;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
    }

    public class StaggeredGridLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public StaggeredGridLayoutManager(int spanCount, int orientation)
        {
            SpanCount = spanCount;
            Orientation = orientation;
        }

        public int SpanCount { get; set; }
        public int Orientation { get; set; }
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        /// <summary>
        /// The drawable stays null until SetDrawable. DividerItemDecoration loads the theme's list
        /// divider in its constructor.
        /// </summary>
        public DividerItemDecoration(Context context, int orientation)
        {
            Orientation = orientation;
        }

        public int Orientation { get; }
        public Drawable Drawable { get; private set; }

        public void SetDrawable(Drawable drawable) => Drawable = drawable;
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Title { get; set; }
        public int NavigationIcon { get; private set; }
        public int ContentInsetStartWithNavigation { get; set; }

        public void SetNavigationIcon(int resId) => NavigationIcon = resId;
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }

        public CardView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context)
        {
        }

        public AppCompatImageView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatImageView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }

    /// <summary>
    /// A search field; typing and submitting reach its query text listener. Its go button
    /// (search_go_btn, shown while there is text) submits, as the keyboard's search key does.
    /// </summary>
    public class SearchView : LinearLayout
    {
        IOnQueryTextListener listener;
        string query = string.Empty;
        ImageView goButton;

        public SearchView(Context context) : base(context)
        {
            AddGoButton(context);
        }

        public SearchView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            AddGoButton(context);
        }

        void AddGoButton(Context context)
        {
            goButton = new ImageView(context) { Id = Device.Current.ResourceTable.GetId("id", "search_go_btn"), Visibility = ViewStates.Gone };
            goButton.Click += (sender, e) => listener?.OnQueryTextSubmit(query);
            AddView(goButton);
        }

        public string Query => query;
        public string QueryHint { get; set; }

        public void SetOnQueryTextListener(IOnQueryTextListener listener) => this.listener = listener;

        public void SetQuery(string query, bool submit)
        {
            var changed = this.query != (query ?? string.Empty);
            this.query = query ?? string.Empty;
            goButton.Visibility = this.query.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
            if (changed)
                listener?.OnQueryTextChange(this.query);
            // The listener's return value is ignored. SearchView launches a search intent when
            // OnQueryTextSubmit returns false.
            if (submit)
                listener?.OnQueryTextSubmit(this.query);
        }

        public interface IOnQueryTextListener
        {
            bool OnQueryTextChange(string newText);
            bool OnQueryTextSubmit(string query);
        }
    }

    /// <summary>A menu anchored to a view; a shown one is kept in Device.PopupMenus until dismissed.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        public PopupMenu(Context context, View anchor)
        {
            Context = context;
            Anchor = anchor;
            Menu = new Android.Views.Menu(context);
            MenuInflater = new MenuInflater(context);
        }

        public Context Context { get; }
        public View Anchor { get; }
        public IMenu Menu { get; }
        public MenuInflater MenuInflater { get; }
        public bool IsShowing { get; private set; }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;

        public void Show()
        {
            IsShowing = true;
            lock (Device.Current.PopupMenus)
                Device.Current.PopupMenus.Add(this);
        }

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            lock (Device.Current.PopupMenus)
                Device.Current.PopupMenus.Remove(this);
            DismissEvent?.Invoke(this, new DismissEventArgs(this));
        }

        /// <summary>Picks an item: raises MenuItemClick, then dismisses the menu.</summary>
        public bool PerformItemClick(int itemId)
        {
            var item = Menu.FindItem(itemId);
            var handled = false;
            if (item != null && MenuItemClick != null)
            {
                var args = new MenuItemClickEventArgs(true, item);
                MenuItemClick(this, args);
                handled = args.Handled;
            }
            Dismiss();
            return handled;
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu)
            {
                Menu = menu;
            }

            public PopupMenu Menu { get; }
        }
    }
}

namespace Android.Support.Design.Widget
{
    using View = Android.Views.View;

    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context)
        {
        }

        public AppBarLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Expanded { get; private set; } = true;

        public void SetExpanded(bool expanded, bool animate) => Expanded = expanded;
    }

    /// <summary>The drawer's menu with header views; a tap on an item reaches the selected listener.</summary>
    public class NavigationView : FrameLayout
    {
        readonly List<View> headers = new List<View>();
        IOnNavigationItemSelectedListener listener;

        public NavigationView(Context context) : base(context)
        {
            Menu = new Android.Views.Menu(context);
        }

        public NavigationView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Menu = new Android.Views.Menu(context);
        }

        public IMenu Menu { get; }
        public int HeaderCount => headers.Count;

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public View GetHeaderView(int index) => index >= 0 && index < headers.Count ? headers[index] : null;

        public void AddHeaderView(View view)
        {
            headers.Add(view);
            AddView(view);
        }

        public View InflateHeaderView(int res)
        {
            var view = LayoutInflater.From(Context).Inflate(res, this, false);
            AddHeaderView(view);
            return view;
        }

        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => this.listener = listener;

        /// <summary>A tap on a menu item.</summary>
        public bool PerformItemSelected(int itemId)
        {
            var item = Menu.FindItem(itemId);
            if (item == null)
                return false;
            var handled = listener?.OnNavigationItemSelected(item) ?? false;
            if (NavigationItemSelected != null)
            {
                var args = new NavigationItemSelectedEventArgs(true, item);
                NavigationItemSelected(this, args);
                handled |= args.Handled;
            }
            return handled;
        }

        public interface IOnNavigationItemSelectedListener
        {
            bool OnNavigationItemSelected(IMenuItem menuItem);
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem)
            {
                Handled = handled;
                MenuItem = menuItem;
            }

            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }

    public class TabLayout : FrameLayout
    {
        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Android.Support.V4.View.ViewPager ViewPager { get; private set; }

        /// <summary>
        /// Only stores the pager. TabLayout builds tabs from the adapter's page titles and follows
        /// page changes.
        /// </summary>
        public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager) => ViewPager = viewPager;
    }

    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context)
        {
        }

        public TextInputLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Error { get; set; }
        public string Hint { get; set; }
    }
}
