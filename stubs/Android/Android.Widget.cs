// A stand-in of the Android host for running the app on a plain .NET machine: Android.Widget
// (text views, buttons, images, progress bars, layouts, lists and their adapters, toasts, the
// video view), replacing Xamarin.Android's Mono.Android. Only the members the app calls are here;
// widgets keep their state (text, checked, progress, image) for a driver to read and set.
// Android.Widget.PopupMenu is left out on purpose: the app names PopupMenu with both
// Android.Widget and Android.Support.V7.Widget imported and means the support one.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    /// <summary>A short message; shown toasts are kept in Device.Toasts.</summary>
    public class Toast : Java.Lang.Object
    {
        Toast(Context context, string text, ToastLength duration)
        {
            Context = context;
            Text = text;
            Duration = duration;
        }

        public Context Context { get; }
        public string Text { get; }
        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context, context.GetString(resId), duration);

        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(context, text?.ToString(), duration);

        public void Show()
        {
            lock (Device.Current.Toasts)
                Device.Current.Toasts.Add(this);
        }
    }

    public class TextView : View
    {
        string text = string.Empty;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>The text shown. Setting it raises TextChanged, as typing does.</summary>
        public string Text
        {
            get => text;
            set
            {
                var old = text;
                // Unlike Android, whose setText notifies text watchers even when the new text
                // equals the old, this stub raises TextChanged only when the text actually
                // changes, and raises no before- or after-change events.
                text = value ?? string.Empty;
                if (old != text)
                    TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(text), 0, old.Length, text.Length));
            }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(text);
            set => Text = value?.ToString();
        }

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public ColorStateList TextColors { get; private set; }
        public Typeface Typeface { get; set; }
        public Layout Layout => new Layout(text);

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetText(string value) => Text = value;

        public void SetText(int resId) => Text = Context.GetString(resId);

        public void SetTextColor(Color color) => TextColors = ColorStateList.ValueOf(color);

        public void SetTextColor(ColorStateList colors) => TextColors = colors;

        /// <summary>The keyboard's action key (Done, Go, ...); returns whether a handler took it.</summary>
        public bool OnEditorAction(Android.Views.InputMethods.ImeAction actionCode)
        {
            if (EditorAction == null)
                return false;
            var args = new EditorActionEventArgs(true, actionCode, null);
            EditorAction(this, args);
            return args.Handled;
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public CompoundButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles the check, then runs the click handlers.</summary>
        public override bool PerformClick()
        {
            if (!Enabled)
                return false;
            Toggle();
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>A button that stays on or off and shows TextOn or TextOff for its state.</summary>
    public class ToggleButton : CompoundButton
    {
        string textOn = "ON";
        string textOff = "OFF";

        public ToggleButton(Context context) : base(context)
        {
            CheckedChange += (sender, e) => ShowState();
            ShowState();
        }

        public ToggleButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            CheckedChange += (sender, e) => ShowState();
            ShowState();
        }

        public string TextOn
        {
            get => textOn;
            set { textOn = value; ShowState(); }
        }

        public string TextOff
        {
            get => textOff;
            set { textOff = value; ShowState(); }
        }

        void ShowState() => Text = Checked ? textOn : textOff;
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(bm);

        public void SetImageResource(int resId) => Drawable = new ResourceDrawable(resId);
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }

        public ImageButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Always returns true and moves nothing, whereas Android's ScrollView scrolls and returns
        /// whether the scroll position changed.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) => true;
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    /// <summary>An adapter for list views; observers (the lists showing it) hear of data changes.</summary>
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public event EventHandler DataSetChanged;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Shows each item's text in a framework list row (its text1 view).</summary>
    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly List<T> items;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            resource = textViewResourceId;
            items = objects.ToList();
        }

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects)
            : this(context, textViewResourceId, (IList<T>)objects)
        {
        }

        public override int Count => items.Count;

        public T this[int position] => items[position];

        public override Java.Lang.Object GetItem(int position) => Android.OS.Bundle.Box(items[position]);

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            // A row that is not a TextView and holds no text1 view is returned unfilled here,
            // where Android's ArrayAdapter throws.
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (text != null)
                text.Text = items[position]?.ToString();
            return view;
        }
    }

    /// <summary>
    /// A list of rows from an adapter, every row shown (made again when the adapter's data
    /// changes); one item can be checked in single choice mode.
    /// </summary>
    public class ListView : ViewGroup
    {
        IListAdapter adapter;
        readonly HashSet<int> checkedItems = new HashSet<int>();

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old)
                    old.DataSetChanged -= OnDataSetChanged;
                adapter = value;
                checkedItems.Clear();
                if (adapter is BaseAdapter observed)
                    observed.DataSetChanged += OnDataSetChanged;
                ShowRows();
            }
        }

        public ChoiceMode ChoiceMode { get; set; }
        public bool ItemsCanFocus { get; set; }

        /// <summary>
        /// Gives the one checked position in any choice mode, while Android's ListView gives -1
        /// unless the list is in single choice mode.
        /// </summary>
        public int CheckedItemPosition => checkedItems.Count == 1 ? checkedItems.First() : -1;

        void OnDataSetChanged(object sender, EventArgs e) => ShowRows();

        void ShowRows()
        {
            RemoveAllViews();
            if (adapter == null)
                return;
            for (var position = 0; position < adapter.Count; position++)
            {
                var row = adapter.GetView(position, null, this);
                if (row != null && row.Parent == null)
                    AddView(row);
            }
        }

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        /// <summary>
        /// Records the check even when ChoiceMode is None, unlike Android's ListView, which ignores
        /// setItemChecked in that mode.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.Single && value)
                checkedItems.Clear();
            if (value)
                checkedItems.Add(position);
            else
                checkedItems.Remove(position);
        }

        public bool IsItemChecked(int position) => checkedItems.Contains(position);

        /// <summary>A tap on a row: checks it in single choice mode and raises ItemClick.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Single)
                SetItemChecked(position, true);
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }
    }

    public static class AdapterView
    {
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(View parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public View Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    /// <summary>Playback controls over a video view.</summary>
    public class MediaController : FrameLayout
    {
        public MediaController(Context context) : base(context)
        {
        }

        public View Anchor { get; private set; }
        public bool IsShowing { get; private set; }

        public virtual void SetAnchorView(View view) => Anchor = view;

        public void Show() => IsShowing = true;

        /// <summary>
        /// The timeout is ignored and the controller stays showing until Hide is called, while
        /// Android's MediaController hides itself when the timeout runs out.
        /// </summary>
        public void Show(int timeout) => IsShowing = true;

        public void Hide() => IsShowing = false;

        /// <summary>
        /// Always returns false, so key presses are never handled here, unlike Android's
        /// MediaController, which handles media and playback keys itself.
        /// </summary>
        public override bool DispatchKeyEvent(KeyEvent e) => false;
    }

    /// <summary>A video player view: keeps the video uri and the playing state and position.</summary>
    public class VideoView : View
    {
        Android.Media.MediaPlayer.IOnErrorListener errorListener;

        public VideoView(Context context) : base(context)
        {
        }

        public VideoView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Android.Net.Uri VideoUri { get; private set; }
        public MediaController MediaController { get; private set; }
        public bool IsPlaying { get; private set; }
        public int CurrentPosition { get; private set; }

        public event EventHandler Prepared;
        public event EventHandler Completion;

        /// <summary>
        /// Opens the video as a device's player does, in the background: a stream over HTTP is
        /// asked for its first byte; the player then reports on the UI thread that the video is
        /// prepared, or the error when the server refuses it or cannot be reached.
        /// </summary>
        public void SetVideoURI(Android.Net.Uri uri)
        {
            VideoUri = uri;
            CurrentPosition = 0;
            if (uri?.Scheme != "http" && uri?.Scheme != "https")
            {
                Android.OS.Looper.MainLooper.Post(() => { if (Equals(VideoUri, uri)) OnPrepared(); });
                return;
            }
            System.Threading.Tasks.Task.Run(async () =>
            {
                var status = 0;
                try
                {
                    using (var client = new System.Net.Http.HttpClient())
                    using (var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri.ToString()))
                    {
                        request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(0, 0);
                        using (var response = await client.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead))
                            status = (int)response.StatusCode;
                    }
                }
                catch (System.Net.Http.HttpRequestException)
                {
                }
                Android.OS.Looper.MainLooper.Post(() =>
                {
                    if (!Equals(VideoUri, uri))
                        return;
                    if (status >= 200 && status < 300)
                        OnPrepared();
                    else
                        OnError(Android.Media.MediaError.Unknown, status);
                });
            });
        }

        public void SetMediaController(MediaController controller) => MediaController = controller;

        public void SetOnErrorListener(Android.Media.MediaPlayer.IOnErrorListener l) => errorListener = l;

        /// <summary>
        /// Only marks the video as playing: nothing plays, CurrentPosition does not advance and
        /// Completion is raised only when OnCompletion is called, unlike Android's player, which
        /// does these things by itself.
        /// </summary>
        public void Start() => IsPlaying = true;

        public void Pause() => IsPlaying = false;

        public void StopPlayback() => IsPlaying = false;

        public void SeekTo(int msec) => CurrentPosition = msec;

        /// <summary>The player has the video ready (raised when the video opened, or by the host).</summary>
        public void OnPrepared() => Prepared?.Invoke(this, EventArgs.Empty);

        /// <summary>The video played to its end (raised by the host).</summary>
        public void OnCompletion()
        {
            IsPlaying = false;
            Completion?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The video could not be played (raised when the video did not open, or by the host).</summary>
        public bool OnError(Android.Media.MediaError what, int extra) => errorListener?.OnError(new Android.Media.MediaPlayer(), what, extra) ?? false;
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids (values as on Android).</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
            public const int List = 16908298;
            public const int Text1 = 16908308;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItemSingleChoice = 17367055;
        }

        public static class Style
        {
            public const int ThemeBlackNoTitleBarFullscreen = 16973831;
        }

        public static class Color
        {
            public const int Transparent = 17170445;
        }
    }
}
