// A stand-in of the Android host for running the app on a plain .NET machine: Android.Views
// (the view tree, menus, key and touch events, the window, layout and menu inflation, the input
// method manager), replacing Xamarin.Android's Mono.Android. Only the members the app calls are
// here. Views keep their state (id, text, visibility, children, listeners) for a driver to read.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        Start = 8388611,
        End = 8388613,
    }

    public enum FocusSearchDirection
    {
        Up = 33,
        Down = 130,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        AdjustResize = 16,
        AdjustPan = 32,
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
        ActionBarOverlay = 9,
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Enter = 66,
        Menu = 82,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x = 0, float y = 0)
        {
            Action = action;
            X = x;
            Y = y;
        }

        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action;
        public float X { get; }
        public float Y { get; }
    }

    public interface IViewParent
    {
    }

    /// <summary>
    /// A view: an id, a context, visibility, enabled state, a tag, focus, and the listeners that a
    /// finger (the driver) sets off through PerformClick and friends.
    /// </summary>
    public class View : Java.Lang.Object
    {
        ViewStates visibility = ViewStates.Visible;
        IOnClickListener onClickListener;
        IOnLongClickListener onLongClickListener;
        IOnTouchListener onTouchListener;
        IOnCreateContextMenuListener onCreateContextMenuListener;
        ViewTreeObserver viewTreeObserver;
        bool focused;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, Android.Util.IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public const int NoId = -1;

        public virtual int Id { get; set; } = NoId;
        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context?.Resources ?? Device.Current.Resources;
        public IViewParent Parent { get; internal set; }
        public ViewGroup ParentGroup => Parent as ViewGroup;
        public Java.Lang.Object Tag { get; set; }
        public virtual bool Enabled { get; set; } = true;
        /// <summary>
        /// Every view here starts with a transparent ColorDrawable as its background, whereas an
        /// Android view's background is null unless its theme or layout sets one.
        /// </summary>
        public Drawable Background { get; set; } = new ColorDrawable(Android.Graphics.Color.Transparent);
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }

        public virtual ViewStates Visibility
        {
            get => visibility;
            set => visibility = value;
        }

        /// <summary>Whether this view and all its ancestors are visible.</summary>
        public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || !(Parent is View parent) || parent.IsShown);

        /// <summary>
        /// HasFocus reads the same flag as IsFocused here, so a group is not counted as focused
        /// when one of its children is; on Android, HasFocus is also true when a descendant holds
        /// the focus.
        /// </summary>
        public bool HasFocus => focused;
        public bool IsFocused => focused;

        public Android.OS.IBinder WindowToken => (Context as Android.App.Activity)?.Window.Token;

        public ViewTreeObserver ViewTreeObserver => viewTreeObserver ?? (viewTreeObserver = new ViewTreeObserver());

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

        internal virtual View FindViewTraversal(int id) => id == Id && id != NoId ? this : null;

        public void SetOnClickListener(IOnClickListener l) => onClickListener = l;
        public void SetOnLongClickListener(IOnLongClickListener l) => onLongClickListener = l;
        public void SetOnTouchListener(IOnTouchListener l) => onTouchListener = l;
        public void SetOnCreateContextMenuListener(IOnCreateContextMenuListener l) => onCreateContextMenuListener = l;

        public bool HasClickHandlers => onClickListener != null || Click != null;

        /// <summary>A tap: runs the click listener and Click handlers.</summary>
        public virtual bool PerformClick()
        {
            // A disabled view returns false here without running any listener. Android's
            // performClick does not check the enabled state; that check is made in the view's
            // touch handling.
            if (!Enabled)
                return false;
            var handled = false;
            if (onClickListener != null)
            {
                onClickListener.OnClick(this);
                handled = true;
            }
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
                handled = true;
            }
            return handled;
        }

        /// <summary>A long press: the long-click listener, then the context menu if nothing handled it.</summary>
        public virtual bool PerformLongClick()
        {
            if (onLongClickListener != null && onLongClickListener.OnLongClick(this))
                return true;
            if (LongClick != null)
            {
                var args = new LongClickEventArgs(true);
                LongClick(this, args);
                if (args.Handled)
                    return true;
            }
            if (onCreateContextMenuListener != null)
            {
                onCreateContextMenuListener.OnCreateContextMenu(new ContextMenu(Context), this, null);
                return true;
            }
            return false;
        }

        public bool DispatchTouchEvent(MotionEvent e)
        {
            if (onTouchListener != null && onTouchListener.OnTouch(this, e))
                return true;
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                return args.Handled;
            }
            // An unhandled touch ends here. On Android it would go on to the view's onTouchEvent,
            // which can press the view and end in a click; this stub never clicks from a touch.
            return false;
        }

        /// <summary>
        /// This always returns false, so no key listener, onKeyDown or onKeyUp runs for a view
        /// here, unlike Android, which dispatches the event to them.
        /// </summary>
        public virtual bool DispatchKeyEvent(KeyEvent e) => false;

        public bool RequestFocus()
        {
            if (!focused)
            {
                (Context as Android.App.Activity)?.Window.SetFocus(this);
                SetFocused(true);
            }
            // This returns true even for views that are hidden, disabled or not focusable, where
            // Android's requestFocus returns false. Whether the view was already focused does not
            // change the result either.
            return true;
        }

        public void ClearFocus()
        {
            if (focused)
            {
                SetFocused(false);
                (Context as Android.App.Activity)?.Window.SetFocus(null);
            }
        }

        internal void SetFocused(bool value)
        {
            if (focused == value)
                return;
            focused = value;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(value));
        }

        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => Background = new ResourceDrawable(resid);

        public bool Post(Action action)
        {
            Looper.MainLooper.Post(action);
            return true;
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Android's default onMeasure sizes a view from its minimum size and the measure
            // specs. Here any view that does not override OnMeasure measures 0 by 0, whatever
            // specs are passed.
            SetMeasuredDimension(0, 0);
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        internal void DispatchAttachedToWindow() => OnAttachedToWindow();
        internal void DispatchDetachedFromWindow() => OnDetachedFromWindow();

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnLongClickListener
        {
            bool OnLongClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnCreateContextMenuListener
        {
            void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }
    }

    /// <summary>A view that holds child views.</summary>
    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public int ChildCount => children.Count;
        public IReadOnlyList<View> Children => children;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child) => AddView(child, -1, child.LayoutParameters);

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);

        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalArgumentException("The specified child already has a parent.");
            if (@params != null)
                child.LayoutParameters = @params;
            child.Parent = this;
            if (index < 0 || index > children.Count)
                children.Add(child);
            else
                children.Insert(index, child);
            // The child's OnAttachedToWindow runs as soon as it is added, even when this group is
            // not itself in a window. Android dispatches it only once the parent is attached.
            // RemoveView likewise calls OnDetachedFromWindow on every removal.
            child.DispatchAttachedToWindow();
        }

        public virtual void RemoveView(View child)
        {
            if (children.Remove(child))
            {
                child.Parent = null;
                child.DispatchDetachedFromWindow();
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children.ToList())
                RemoveView(child);
        }

        public void RemoveAllViewsInLayout() => RemoveAllViews();

        internal override View FindViewTraversal(int id)
        {
            var self = base.FindViewTraversal(id);
            if (self != null)
                return self;
            foreach (var child in children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;

        /// <summary>Tells the listeners that layout has passed.</summary>
        public void DispatchOnGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Turns a layout resource into views (see Android.Host.LayoutInflation).</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => LayoutInflation.Inflate(Context, resource, root, attachToRoot);
    }

    /// <summary>Fills a menu from a menu resource (see Android.Host.LayoutInflation).</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public void Inflate(int menuRes, IMenu menu) => LayoutInflation.InflateMenu(Context, menuRes, menu);
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        void RemoveItem(int id);
        void Clear();
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        bool IsEnabled { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetActionView(View view);
        IMenuItem SetActionView(int resId);
        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
    }

    public interface IMenuItemOnMenuItemClickListener
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public interface IContextMenu : IMenu
    {
    }

    public interface IContextMenuContextMenuInfo
    {
    }

    /// <summary>The menu of an activity, a popup or a drawer: items in order, by id.</summary>
    public class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> items = new List<MenuItem>();

        public Menu(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public IReadOnlyList<IMenuItem> Items => items;

        public int Size() => items.Count;
        public IMenuItem GetItem(int index) => items[index];
        public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            // The order argument is ignored: items stay in the order they were added, whereas
            // Android sorts a menu's items by their order value.
            var item = new MenuItem(this, groupId, itemId, title);
            items.Add(item);
            return item;
        }

        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, Context.GetString(titleRes));

        public void RemoveItem(int id) => items.RemoveAll(i => i.ItemId == id);
        public void Clear() => items.Clear();
    }

    public class ContextMenu : Menu, IContextMenu
    {
        public ContextMenu(Context context) : base(context)
        {
        }
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(IMenu menu, int groupId, int itemId, string title)
        {
            Menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Title = title;
        }

        public IMenu Menu { get; }
        public int GroupId { get; }
        public int ItemId { get; }
        public string Title { get; private set; }
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);
        public bool IsVisible { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }
        public bool IsEnabled { get; private set; } = true;
        public View ActionView { get; private set; }
        public IMenuItemOnMenuItemClickListener ClickListener { get; private set; }

        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public IMenuItem SetActionView(int resId) => SetActionView(LayoutInflater.From((Menu as Menu)?.Context ?? Device.Current.Application).Inflate(resId, null));
        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener) { ClickListener = menuItemClickListener; return this; }
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics) => outMetrics.SetTo(Device.Current.Resources.DisplayMetrics);
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>An activity's window: its decor view holding the content, and the focused view.</summary>
    public class Window : Java.Lang.Object
    {
        readonly WindowManagerImpl windowManager = new WindowManagerImpl();

        public Window(Context context)
        {
            Context = context;
            DecorView = new Android.Widget.FrameLayout(context);
        }

        public Context Context { get; }
        public ViewGroup DecorView { get; }
        public View CurrentFocus { get; private set; }
        public IWindowManager WindowManager => windowManager;
        public ISet<WindowFeatures> Features { get; } = new HashSet<WindowFeatures>();
        public SoftInput SoftInputMode { get; private set; }
        public Android.OS.IBinder Token { get; } = new Android.OS.Binder();

        public bool RequestFeature(WindowFeatures featureId) => Features.Add(featureId);

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        public void SetContentView(View view)
        {
            DecorView.RemoveAllViews();
            if (view != null)
                DecorView.AddView(view);
        }

        public View FindViewById(int id) => DecorView.FindViewTraversal(id);

        internal void SetFocus(View view)
        {
            if (CurrentFocus == view)
                return;
            var old = CurrentFocus;
            CurrentFocus = view;
            old?.SetFocused(false);
        }

        sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    /// <summary>The soft keyboard: here only whether it is shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsSoftInputShown { get; private set; }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = IsSoftInputShown;
            IsSoftInputShown = false;
            return wasShown;
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            // This always reports success. Android returns false when the view is not the one the
            // input method is serving, for example when it is not focused or cannot take text.
            IsSoftInputShown = true;
            return true;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsSoftInputShown = !IsSoftInputShown;
    }
}

namespace Android.Views.Animations
{
    /// <summary>Named by the app's imports only.</summary>
    public static class AnimationUtils
    {
        public static long CurrentAnimationTimeMillis() => System.Environment.TickCount64;
    }
}
