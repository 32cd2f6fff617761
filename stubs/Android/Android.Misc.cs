// A stand-in of the Android host for running the app on a plain .NET machine: Android.Util,
// Android.Graphics, Android.Text, Android.Net, Android.Media and Android.Webkit, replacing
// Xamarin.Android's Mono.Android. Only the members the app calls are here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Views;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }
}

namespace Android.OS
{
    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }
}

namespace Android.Util
{
    /// <summary>The attributes a layout file gives a view.</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A new DisplayMetrics starts with fixed phone-sized values here, while on Android a
        /// freshly constructed one holds zeros until it is filled in, for example with
        /// SetToDefaults or from a display.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
        public int DensityDpi { get; set; } = 480;

        public void SetTo(DisplayMetrics other)
        {
            WidthPixels = other.WidthPixels;
            HeightPixels = other.HeightPixels;
            Density = other.Density;
            DensityDpi = other.DensityDpi;
        }
    }

    /// <summary>The device log; kept in Android.Host.Device.Log.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string priority, string tag, string msg)
        {
            var line = priority + "/" + tag + ": " + msg;
            lock (Android.Host.Device.Current.Log)
                Android.Host.Device.Current.Log.Add(line);
            return line.Length;
        }
    }
}

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public Color(int r, int g, int b, int a = 255)
        {
            ToArgb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public int ToArgb { get; }
        public byte A => (byte)(ToArgb >> 24);
        public byte R => (byte)(ToArgb >> 16);
        public byte G => (byte)(ToArgb >> 8);
        public byte B => (byte)ToArgb;

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Transparent => new Color(0);

        /// <summary>Parses #RGB, #ARGB, #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            // Unlike Android's parseColor, which takes only #RRGGBB, #AARRGGBB or a colour name
            // and throws IllegalArgumentException for anything else, this stub also takes the
            // short #RGB and #ARGB forms and input without the leading '#', and knows no colour
            // names.
            if (hex.Length == 3 || hex.Length == 4)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Length == 6)
                value |= 0xFF000000;
            return new Color(unchecked((int)value));
        }

        public static implicit operator int(Color color) => color.ToArgb;

        public bool Equals(Color other) => ToArgb == other.ToArgb;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => ToArgb;
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override string ToString() => "#" + ToArgb.ToString("X8");
    }

    /// <summary>An image: the file or resource it came from.</summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(string source)
        {
            Source = source;
        }

        public string Source { get; }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Any existing file gives a Bitmap here, even one that is not an image, since nothing is
        /// decoded. Android returns null when the file cannot be decoded.
        /// </summary>
        public static Bitmap DecodeFile(string pathName) => System.IO.File.Exists(pathName) ? new Bitmap(pathName) : null;

        /// <summary>
        /// No resource is decoded here: the Bitmap only records the resource's name.
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new Bitmap("@drawable/" + res.Table.GetName(id));
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The asset is never opened, so a missing font still gives a Typeface. Android throws a
        /// RuntimeException when the font asset is not found.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path);
    }

    public sealed class PorterDuff
    {
        PorterDuff()
        {
        }

        public sealed class Mode : Java.Lang.Object
        {
            Mode(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static readonly Mode SrcAtop = new Mode("SRC_ATOP");
            public static readonly Mode SrcIn = new Mode("SRC_IN");
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Color? ColorFilter { get; private set; }

        /// <summary>
        /// The mode is ignored and only the colour is kept, whereas Android applies a colour filter
        /// that combines the colour with the drawable using that Porter-Duff mode.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = color;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }

    /// <summary>A drawable resource of the app, by id.</summary>
    public class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
    }

    /// <summary>Text with spans; the text is what a reader sees.</summary>
    public class SpannedString : Java.Lang.Object, ISpanned
    {
        protected string text;
        readonly List<Span> spans = new List<Span>();

        public SpannedString(Java.Lang.ICharSequence source)
        {
            text = source?.ToString() ?? string.Empty;
            if (source is SpannedString spanned)
                spans.AddRange(spanned.spans);
        }

        public SpannedString(string source)
        {
            text = source ?? string.Empty;
        }

        public IReadOnlyList<Span> Spans => spans;

        /// <summary>
        /// The flags are ignored and start and end are not checked, unlike Android, which throws
        /// IndexOutOfBoundsException for a span outside the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add(new Span(what, start, end));

        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public override string ToString() => text;
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();

        public sealed class Span
        {
            internal Span(Java.Lang.Object what, int start, int end)
            {
                What = what;
                Start = start;
                End = end;
            }

            public Java.Lang.Object What { get; }
            public int Start { get; }
            public int End { get; }
        }
    }

    public class SpannableString : SpannedString, ISpannable
    {
        public SpannableString(Java.Lang.ICharSequence source) : base(source)
        {
        }

        public SpannableString(string source) : base(source)
        {
        }
    }

    public class SpannableStringBuilder : SpannableString
    {
        public SpannableStringBuilder() : base(string.Empty)
        {
        }

        public SpannableStringBuilder(string text) : base(text)
        {
        }

        public SpannableStringBuilder(Java.Lang.ICharSequence text) : base(text)
        {
        }

        public SpannableStringBuilder Append(string more)
        {
            text += more;
            return this;
        }
    }

    /// <summary>HTML as a reader sees it: tags dropped, entities decoded, line breaks kept.</summary>
    public static class Html
    {
        /// <summary>
        /// Styling such as bold or links is dropped and the result carries no spans, while
        /// Android's fromHtml keeps such markup as spans on the text.
        /// </summary>
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? string.Empty, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>|</p>|</div>|</li>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = System.Net.WebUtility.HtmlDecode(text);
            return new SpannedString(text.Trim());
        }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
    }

    /// <summary>How a text view lays out its text: one line per line break, nothing ellipsized.</summary>
    public class Layout : Java.Lang.Object
    {
        readonly string text;

        public Layout(string text)
        {
            this.text = text ?? string.Empty;
        }

        /// <summary>
        /// The count is taken from line breaks alone, with no wrapping to the view's width as
        /// Android's Layout does. This stub also reports no ellipsized characters on any line.
        /// </summary>
        public int LineCount => text.Split('\n').Length;

        public int GetEllipsisCount(int line) => 0;
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        static readonly LinkMovementMethod instance = new LinkMovementMethod();

        public static IMovementMethod Instance => instance;
    }
}

namespace Android.Text.Style
{
    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(View widget);
    }
}

namespace Android.Text.Format
{
    public static class Formatter
    {
        /// <summary>A size as Android shows it: 1000-based units, as "12 B", "3.45 MB".</summary>
        public static string FormatFileSize(Context context, long sizeBytes)
        {
            // The context is ignored and the number is always written in the invariant culture,
            // whereas Android formats the size for the context's locale.
            string[] units = { "B", "kB", "MB", "GB", "TB", "PB" };
            double value = sizeBytes;
            var unit = 0;
            while (Math.Abs(value) >= 900 && unit < units.Length - 1)
            {
                value /= 1000;
                unit++;
            }
            var format = unit == 0 || value >= 100 ? "0" : value >= 10 ? "0.#" : "0.##";
            return value.ToString(format, CultureInfo.InvariantCulture) + " " + units[unit];
        }
    }
}

namespace Android.Net
{
    /// <summary>A URI, parsed leniently as Android does (mailto:, tel: and relative forms too).</summary>
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        static readonly Regex parts = new Regex(@"^(([^:/?#]+):)?(//([^/?#]*))?([^?#]*)(\?([^#]*))?(#(.*))?$");

        readonly string text;

        Uri(string text)
        {
            this.text = text;
            var m = parts.Match(text);
            Scheme = m.Groups[2].Success ? m.Groups[2].Value : null;
            var authority = m.Groups[4].Success ? m.Groups[4].Value : null;
            Path = m.Groups[5].Value;
            Query = m.Groups[7].Success ? m.Groups[7].Value : null;
            Fragment = m.Groups[9].Success ? m.Groups[9].Value : null;
            Port = -1;
            if (authority != null)
            {
                var host = authority.Substring(authority.LastIndexOf('@') + 1);
                var colon = host.LastIndexOf(':');
                if (colon >= 0 && int.TryParse(host.Substring(colon + 1), out var port))
                {
                    Port = port;
                    host = host.Substring(0, colon);
                }
                Host = host;
            }
        }

        /// <summary>
        /// A null string gives an empty Uri here, while Android's Uri.parse throws
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? string.Empty);

        /// <summary>Percent-encodes everything but letters, digits and "_-!.~'()*".</summary>
        public static string Encode(string s)
        {
            if (s == null)
                return null;
            var sb = new System.Text.StringBuilder();
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(s))
            {
                var c = (char)b;
                if (b < 128 && (char.IsLetterOrDigit(c) || "_-!.~'()*".IndexOf(c) >= 0))
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public string Scheme { get; }
        public string Host { get; }
        public int Port { get; }
        public string Path { get; }
        public string Query { get; }
        public string Fragment { get; }

        public IList<string> PathSegments => Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(System.Net.WebUtility.UrlDecode).ToList();

        /// <summary>
        /// On Android this throws UnsupportedOperationException for a non-hierarchical URI such as
        /// mailto:, while this stub reads the query of any URI.
        /// </summary>
        public string GetQueryParameter(string key)
        {
            if (Query == null)
                return null;
            foreach (var pair in Query.Split('&'))
            {
                var eq = pair.IndexOf('=');
                var name = System.Net.WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                if (name == key)
                    return eq < 0 ? string.Empty : System.Net.WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return null;
        }

        public override string ToString() => text;

        public override bool Equals(object obj) => obj is Uri other && other.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }

    /// <summary>The state of a network connection, as a connectivity broadcast carries it.</summary>
    public class NetworkInfo : Java.Lang.Object
    {
        readonly State state;

        public NetworkInfo(State state)
        {
            this.state = state;
        }

        public State GetState() => state;

        public bool IsConnected => state == State.Connected;

        public enum State
        {
            Connecting,
            Connected,
            Suspended,
            Disconnecting,
            Disconnected,
            Unknown,
        }
    }
}

namespace Android.Media
{
    public enum MediaError
    {
        Unknown = 1,
        ServerDied = 100,
    }

    public class MediaPlayer : Java.Lang.Object
    {
        public interface IOnErrorListener
        {
            bool OnError(MediaPlayer mp, MediaError what, int extra);
        }
    }
}

namespace Android.Webkit
{
    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Timeout = -8,
    }

    /// <summary>Marks a method that page script may call.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    /// <summary>
    /// A web page view: keeps the url it was told to load and the objects handed to its script,
    /// and tells its client when a page starts and finishes loading. It fetches and renders
    /// nothing, so what the page's own script does is left to a driver, through EvaluateJavascript:
    /// a call of an object handed to the page (Name.method('text')), or a navigation
    /// (location.href = 'url'), which the client may take over. As on Android, a page gets the
    /// objects handed over before it loads, after the UI thread's current work.
    /// </summary>
    public class WebView : ViewGroup
    {
        static readonly Regex NavigationScript = new Regex(@"^\s*(?:window\.)?location(?:\.href)?\s*=\s*(['""])(?<url>.*)\1\s*;?\s*$");
        static readonly Regex CallScript = new Regex(@"^\s*(?:window\.)?(?<name>\w+)\.(?<method>\w+)\(\s*(?:(['""])(?<text>(?:\\.|(?!\1).)*)\1)?\s*\)\s*;?\s*$");

        readonly Dictionary<string, Java.Lang.Object> javascriptInterfaces = new Dictionary<string, Java.Lang.Object>();
        Dictionary<string, Java.Lang.Object> pageInterfaces = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient Client { get; private set; }
        public string Url { get; private set; }
        public string Data { get; private set; }
        public IReadOnlyDictionary<string, Java.Lang.Object> JavascriptInterfaces => javascriptInterfaces;

        public void SetWebViewClient(WebViewClient client) => Client = client;

        public void AddJavascriptInterface(Java.Lang.Object @object, string name) => javascriptInterfaces[name] = @object;

        public void LoadUrl(string url)
        {
            Url = url;
            Data = null;
            Android.OS.Looper.MainLooper.Post(() =>
            {
                pageInterfaces = new Dictionary<string, Java.Lang.Object>(javascriptInterfaces);
                Client?.OnPageStarted(this, url, null);
                Client?.OnPageFinished(this, url);
            });
        }

        /// <summary>
        /// Runs a script of the page (call on the UI thread): a navigation goes to the client first
        /// and is loaded unless the client takes it over; a call runs the [JavascriptInterface]
        /// method of the object the page has under that name, with the text as its argument. A
        /// name the page lacks does nothing, as a script error would. The callback gets the
        /// method's result (null for none).
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Java.Lang.Object result = null;
            var navigation = NavigationScript.Match(script);
            var call = CallScript.Match(script);
            if (navigation.Success)
            {
                var url = navigation.Groups["url"].Value;
                if (Client == null || !Client.ShouldOverrideUrlLoading(this, url))
                    LoadUrl(url);
            }
            else if (call.Success)
            {
                Java.Lang.Object target = null;
                var method = Settings.JavaScriptEnabled && pageInterfaces.TryGetValue(call.Groups["name"].Value, out target)
                    ? target.GetType().GetMethods().FirstOrDefault(m => m.Name == call.Groups["method"].Value && m.GetCustomAttributes(typeof(JavascriptInterfaceAttribute), true).Any())
                    : null;
                if (method == null)
                {
                    resultCallback?.OnReceiveValue(null);
                    return;
                }
                var text = call.Groups["text"].Success ? Regex.Unescape(call.Groups["text"].Value) : null;
                var arguments = method.GetParameters().Select(p => p.ParameterType == typeof(string) || text == null ? (object)text : new Java.Lang.String(text)).ToArray();
                var value = method.Invoke(target, arguments);
                result = value as Java.Lang.Object ?? (value == null ? null : new Java.Lang.String(value.ToString()));
            }
            else
            {
                throw new NotSupportedException("The stand-in runs only a call (Name.method('text')) or a navigation (location.href = 'url'): " + script);
            }
            resultCallback?.OnReceiveValue(result);
        }

        /// <summary>
        /// Only the data is recorded: the mime type and encoding are ignored, the client gets no
        /// OnPageStarted or OnPageFinished, and the page's interfaces are not renewed. Android
        /// loads the data as a page and notifies the client in the same way as it does for a url.
        /// </summary>
        public void LoadData(string data, string mimeType, string encoding)
        {
            Url = null;
            Data = data;
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }
    }
}
