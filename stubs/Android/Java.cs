// A stand-in of the Android host for running the app on a plain .NET machine: the Java.Lang,
// Java.Util, Java.IO and Java.Interop types that 003_SurgeonAppDroid uses, replacing the Java
// bindings of Xamarin.Android. Only the members the app calls are here.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>Base of every host object; wraps plain values where the host API takes objects.</summary>
    public class Object : IDisposable
    {
        readonly object value;

        public Object()
        {
        }

        Object(object value)
        {
            this.value = value;
        }

        public Class Class => Class.FromType(GetType());

        /// <summary>
        /// Plain values are wrapped in this base type, where Xamarin's conversions give
        /// Java.Lang.Integer, Long, Boolean or Double objects. So a converted bool is never a
        /// Java.Lang.Boolean here.
        /// </summary>
        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(long value) => new Object(value);
        public static implicit operator Object(bool value) => new Object(value);
        public static implicit operator Object(double value) => new Object(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => Convert.ToInt32(value.value);
        public static explicit operator long(Object value) => Convert.ToInt64(value.value);
        public static explicit operator bool(Object value) => Convert.ToBoolean(value.value);

        public override string ToString() => value != null ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : base.ToString();

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does nothing, unlike Xamarin, where disposing releases the object's Java peer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string text;

        public String(string text)
        {
            this.text = text ?? string.Empty;
        }

        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public string ToLowerCase() => text.ToLowerInvariant();
        public override string ToString() => text;
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();
    }

    public sealed class Boolean : Object
    {
        public Boolean(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
        public bool BooleanValue() => Value;
        public override string ToString() => Value ? "true" : "false";
    }

    /// <summary>The type parameter of host calls that take or return nothing.</summary>
    public sealed class Void : Object
    {
        Void()
        {
        }
    }

    public sealed class Class : Object
    {
        readonly Type type;

        Class(Type type)
        {
            this.type = type;
        }

        public static Class FromType(Type type) => new Class(type);

        public string Name => type.FullName;
        public string SimpleName => type.Name;
        public Type Type => type;
    }

    public sealed class StackTraceElement : Object
    {
        public StackTraceElement(string declaringClass, string methodName, string fileName, int lineNumber)
        {
            ClassName = declaringClass;
            MethodName = methodName;
            FileName = fileName;
            LineNumber = lineNumber;
        }

        public string ClassName { get; }
        public string MethodName { get; }
        public string FileName { get; }
        public int LineNumber { get; }
    }

    public class Throwable : System.Exception
    {
        /// <summary>
        /// Starts empty and is filled only by SetStackTrace, where Java records the call stack when
        /// the throwable is created.
        /// </summary>
        StackTraceElement[] stackTrace = new StackTraceElement[0];

        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, Throwable cause) : base(message, cause)
        {
        }

        public virtual string LocalizedMessage => Message;
        public Throwable Cause => InnerException as Throwable;

        public StackTraceElement[] GetStackTrace() => stackTrace;

        public void SetStackTrace(StackTraceElement[] trace)
        {
            stackTrace = trace ?? new StackTraceElement[0];
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        public Exception(string message, Throwable cause) : base(message, cause)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException()
        {
        }

        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public interface IRunnable
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        readonly Action action;

        public Runnable(Action action)
        {
            this.action = action;
        }

        public void Run() => action();
    }
}

namespace Java.Lang.Reflect
{
    /// <summary>Named by the app's imports only.</summary>
    public sealed class Modifier
    {
        Modifier()
        {
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        readonly System.Globalization.CultureInfo culture;

        public Locale(string language)
            : this(new System.Globalization.CultureInfo(language))
        {
        }

        Locale(System.Globalization.CultureInfo culture)
        {
            this.culture = culture;
        }

        /// <summary>
        /// This machine's language; a machine that has none set (the invariant culture) counts as
        /// en-US, the language a device starts with.
        /// </summary>
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture.Name.Length == 0
            ? new System.Globalization.CultureInfo("en-US")
            : System.Globalization.CultureInfo.CurrentCulture);

        public string Language => culture.TwoLetterISOLanguageName;
        /// <summary>
        /// Takes everything after the first hyphen, so a name with a script part such as zh-Hans-CN
        /// gives Hans-CN, where Java gives only the region code.
        /// </summary>
        public string Country => culture.Name.Contains("-") ? culture.Name.Substring(culture.Name.IndexOf('-') + 1) : string.Empty;
        public string DisplayName => culture.DisplayName;

        public override string ToString() => culture.Name.Replace('-', '_');
    }
}

namespace Java.Util.Concurrent
{
    public sealed class TimeUnit : Java.Lang.Object
    {
        readonly long ticks;

        TimeUnit(long ticks)
        {
            this.ticks = ticks;
        }

        public static readonly TimeUnit Milliseconds = new TimeUnit(TimeSpan.TicksPerMillisecond);
        public static readonly TimeUnit Seconds = new TimeUnit(TimeSpan.TicksPerSecond);
        public static readonly TimeUnit Minutes = new TimeUnit(TimeSpan.TicksPerMinute);
        public static readonly TimeUnit Hours = new TimeUnit(TimeSpan.TicksPerHour);
        public static readonly TimeUnit Days = new TimeUnit(TimeSpan.TicksPerDay);

        /// <summary>
        /// The product is not checked, so a large duration wraps around, where Java's TimeUnit
        /// returns Long.MAX_VALUE or Long.MIN_VALUE on overflow.
        /// </summary>
        public long ToSeconds(long duration) => duration * ticks / TimeSpan.TicksPerSecond;
        public long ToMillis(long duration) => duration * ticks / TimeSpan.TicksPerMillisecond;
    }
}

namespace Java.IO
{
    /// <summary>A path on this machine; its string form is the path.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public File(File parent, string child)
            : this(System.IO.Path.Combine(parent.Path, child))
        {
        }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public bool Mkdirs()
        {
            // Always returns true, even when the directory already existed, and throws if it can't
            // be made. Java's mkdirs returns false in both of those cases.
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public override string ToString() => Path;
    }
}

namespace Java.Net
{
    /// <summary>Named by the app's imports only.</summary>
    public sealed class URLEncoder
    {
        URLEncoder()
        {
        }

        /// <summary>
        /// The encoding argument is ignored; WebUtility always encodes as UTF-8.
        /// </summary>
        public static string Encode(string s, string encoding) => System.Net.WebUtility.UrlEncode(s);
    }
}

namespace Javax.Net.Ssl
{
    /// <summary>Named by the app's imports only.</summary>
    public sealed class SSLContext
    {
        SSLContext()
        {
        }
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method that page script may call (see Android.Webkit.WebView.AddJavascriptInterface).</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
