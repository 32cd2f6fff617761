// A stand-in of the Android host for running the app on a plain .NET machine: inflation of the
// app's layout and menu files (Resources/layout/*.xml, Resources/menu/*.xml) into stand-in views
// and menu items, as Android's LayoutInflater and MenuInflater do. Ids, texts and visibility come
// from the file; the view classes from the element names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public static class LayoutInflation
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static readonly XNamespace app = "http://schemas.android.com/apk/res-auto";
        static readonly string[] framePackages = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot)
        {
            var table = Device.Current.ResourceTable;
            // The framework list-item layouts are not read from a file here. Both give a bare
            // TextView with id Text1, without the row styling or, for the single-choice layout,
            // the CheckedTextView and check mark that Android's row uses.
            if (resource == Android.Resource.Layout.SimpleListItem1 || resource == Android.Resource.Layout.SimpleListItemSingleChoice)
                return Attach(new TextView(context) { Id = Android.Resource.Id.Text1 }, root, attachToRoot);

            var element = Load(resource, "layout");
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(context, element, root);
                return root;
            }
            var view = CreateView(context, element, root);
            return Attach(view, root, attachToRoot);
        }

        public static void InflateMenu(Context context, int menuRes, IMenu menu)
        {
            AddMenuItems(context, Load(menuRes, "menu"), menu, 0);
        }

        static View Attach(View view, ViewGroup root, bool attachToRoot)
        {
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        static XElement Load(int resource, string kind)
        {
            var table = Device.Current.ResourceTable;
            var file = table.GetFile(resource);
            if (file == null || table.GetKind(resource) != kind)
                throw new Android.Content.Res.Resources.NotFoundException(resource);
            return XDocument.Load(file, LoadOptions.SetLineInfo).Root;
        }

        static View CreateView(Context context, XElement element, ViewGroup parent)
        {
            var table = Device.Current.ResourceTable;
            switch (element.Name.LocalName)
            {
                case "include":
                {
                    var layout = table.Resolve((string)element.Attribute("layout"));
                    var included = Inflate(context, layout, null, false);
                    // Android also lets layout_width and layout_height on an include override
                    // those of the included root. Here only the id and the visibility are carried
                    // over.
                    var id = table.Resolve((string)element.Attribute(android + "id"));
                    if (id != 0)
                        included.Id = id;
                    ApplyVisibility(included, element);
                    return included;
                }
                case "fragment":
                    // Android puts the fragment's own view in place of the tag. Here the tag gives
                    // an empty FrameLayout, and the fragment is added into it by a transaction
                    // only when the context is a FragmentActivity.
                    return CreateFragmentHolder(context, element);
            }

            var name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var type = FindViewType(name) ?? throw new InflateException(Where(element) + ": Error inflating class " + name);
            var attrs = new AttributeSet(element);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(Android.Util.IAttributeSet) });
            var view = ctor != null
                ? (View)ctor.Invoke(new object[] { context, attrs })
                : (View)Activator.CreateInstance(type, context);
            Apply(context, view, element);
            if (element.HasElements)
            {
                var group = view as ViewGroup ?? throw new InflateException(Where(element) + ": " + name + " can't hold child views");
                AddChildren(context, element, group);
            }
            return view;
        }

        static void AddChildren(Context context, XElement element, ViewGroup group)
        {
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName == "requestFocus")
                {
                    group.RequestFocus();
                    continue;
                }
                if (child.Name.LocalName == "merge")
                    throw new InflateException(Where(child) + ": <merge /> must be the root element");
                group.AddView(CreateView(context, child, group));
            }
        }

        /// <summary>A &lt;fragment&gt; becomes a container with its id, and the fragment is added into it.</summary>
        static View CreateFragmentHolder(Context context, XElement element)
        {
            var table = Device.Current.ResourceTable;
            var holder = new FrameLayout(context);
            Apply(context, holder, element);
            var className = (string)element.Attribute(android + "name") ?? (string)element.Attribute("class");
            var type = FindType(className) ?? throw new InflateException(Where(element) + ": Error inflating fragment " + className);
            if (context is Android.Support.V4.App.FragmentActivity activity)
            {
                var fragment = (Android.Support.V4.App.Fragment)Activator.CreateInstance(type);
                activity.SupportFragmentManager.BeginTransaction().Add(holder.Id, fragment, (string)element.Attribute(android + "tag")).Commit();
            }
            return holder;
        }

        static void Apply(Context context, View view, XElement element)
        {
            var table = Device.Current.ResourceTable;
            var id = table.Resolve((string)element.Attribute(android + "id"));
            if (id != 0)
                view.Id = id;
            ApplyVisibility(view, element);
            var enabled = (string)element.Attribute(android + "enabled");
            if (enabled != null)
                view.Enabled = enabled != "false";
            var width = (string)element.Attribute(android + "layout_width");
            var height = (string)element.Attribute(android + "layout_height");
            if (width != null || height != null)
                view.LayoutParameters = new ViewGroup.LayoutParams(Size(width), Size(height));

            if (view is TextView text)
            {
                var value = (string)element.Attribute(android + "text");
                if (value != null)
                    text.Text = table.ResolveText(value);
                var hint = (string)element.Attribute(android + "hint");
                if (hint != null)
                    text.Hint = table.ResolveText(hint);
            }
            if (view is ToggleButton toggle)
            {
                toggle.TextOn = table.ResolveText((string)element.Attribute(android + "textOn") ?? toggle.TextOn);
                toggle.TextOff = table.ResolveText((string)element.Attribute(android + "textOff") ?? toggle.TextOff);
            }
            if (view is CompoundButton button && (string)element.Attribute(android + "checked") == "true")
                button.Checked = true;
            if (view is ImageView image)
            {
                var src = table.Resolve((string)element.Attribute(android + "src") ?? (string)element.Attribute(app + "srcCompat"));
                if (src != 0)
                    image.SetImageResource(src);
            }
            if (view is Android.Support.Design.Widget.NavigationView navigation)
            {
                var header = table.Resolve((string)element.Attribute(app + "headerLayout"));
                if (header != 0)
                    navigation.InflateHeaderView(header);
                var menu = table.Resolve((string)element.Attribute(app + "menu"));
                if (menu != 0)
                    InflateMenu(context, menu, navigation.Menu);
            }
            if (view is Android.Support.V7.Widget.Toolbar toolbar)
            {
                var title = (string)element.Attribute(app + "title");
                if (title != null)
                    toolbar.Title = table.ResolveText(title);
            }
        }

        static void ApplyVisibility(View view, XElement element)
        {
            switch ((string)element.Attribute(android + "visibility"))
            {
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
                case "visible":
                    view.Visibility = ViewStates.Visible;
                    break;
            }
        }

        static int Size(string value)
        {
            switch (value)
            {
                case null:
                case "wrap_content":
                    return ViewGroup.LayoutParams.WrapContent;
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
                default:
                    // Unit suffixes are dropped and no screen density is applied, so "16dp",
                    // "16sp" and "16px" all give 16 pixels, where Android scales dp and sp by the
                    // display's density. A value with no leading digits falls back to
                    // wrap_content.
                    var digits = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
                    return double.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var size) ? (int)size : ViewGroup.LayoutParams.WrapContent;
            }
        }

        static void AddMenuItems(Context context, XElement element, IMenu menu, int groupId)
        {
            var table = Device.Current.ResourceTable;
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "group":
                        AddMenuItems(context, child, menu, table.Resolve((string)child.Attribute(android + "id")));
                        break;
                    case "item":
                        // Every item gets order 0 because android:orderInCategory is not read. A
                        // group's checkableBehavior of single only makes its items checkable here;
                        // Android also makes them mutually exclusive.
                        var item = menu.Add(groupId, table.Resolve((string)child.Attribute(android + "id")), 0, table.ResolveText((string)child.Attribute(android + "title")) ?? string.Empty);
                        item.SetVisible((string)child.Attribute(android + "visible") != "false");
                        item.SetEnabled((string)child.Attribute(android + "enabled") != "false");
                        item.SetCheckable((string)child.Attribute(android + "checkable") == "true" || (string)element.Attribute(android + "checkableBehavior") is string behavior && behavior != "none");
                        item.SetChecked((string)child.Attribute(android + "checked") == "true");
                        break;
                }
            }
        }

        static Type FindViewType(string name)
        {
            if (name == null)
                return null;
            if (!name.Contains('.'))
                return framePackages.Select(p => FindType(p + name)).FirstOrDefault(t => t != null);
            return FindType(name) ?? FindType(string.Join(".", name.Split('.').Select(s => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1))));
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A type of any loaded assembly by full name, the case of the namespace aside.</summary>
        static Type FindType(string fullName)
        {
            if (fullName == null)
                return null;
            lock (typeCache)
            {
                if (typeCache.TryGetValue(fullName, out var cached))
                    return cached;
                Type found = null;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = assembly.GetType(fullName, false, true);
                    if (found != null)
                        break;
                }
                if (found != null && !typeof(View).IsAssignableFrom(found) && !typeof(Android.Support.V4.App.Fragment).IsAssignableFrom(found))
                    found = null;
                typeCache[fullName] = found;
                return found;
            }
        }

        static string Where(XElement element)
        {
            var line = ((IXmlLineInfo)element).HasLineInfo() ? ((IXmlLineInfo)element).LineNumber : 0;
            return "Layout line #" + line;
        }

        sealed class AttributeSet : Android.Util.IAttributeSet
        {
            readonly List<XAttribute> attributes;

            public AttributeSet(XElement element)
            {
                attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
            }

            public int AttributeCount => attributes.Count;
            public string GetAttributeName(int index) => attributes[index].Name.LocalName;
            public string GetAttributeValue(int index) => attributes[index].Value;
            public string GetAttributeValue(string namespaceUri, string name) => (string)attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri));
        }
    }
}

namespace Android.Views
{
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }
    }
}
