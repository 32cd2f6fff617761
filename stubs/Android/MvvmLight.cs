// A stand-in of the Android host for running the app on a plain .NET machine: the Android part
// of MVVM Light (data bindings between view-model properties and views, the navigation service),
// which MvvmLightLibsStd10's .NET Standard build lacks. Written from the app's calls: SetBinding
// on a property path, with an optional target and mode, WhenSourceChanges and Detach.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;

namespace GalaSoft.MvvmLight.Helpers
{
    public enum BindingMode
    {
        Default = 0,
        OneTime = 1,
        OneWay = 2,
        TwoWay = 3,
    }

    public abstract class Binding
    {
        /// <summary>Stops listening to the source and the target.</summary>
        public abstract void Detach();

        public abstract void ForceUpdateValueFromSourceToTarget();
    }

    /// <summary>
    /// Watches a property path such as () => ViewModel.Username: each object on the path that
    /// raises PropertyChanged is listened to. A change copies the value to the target (if any) and
    /// runs the WhenSourceChanges action, on the UI thread. In TwoWay mode a change of the target
    /// (its Text, Checked, ... change event) is copied back to the source.
    /// </summary>
    public class Binding<TSource, TTarget> : Binding
    {
        readonly PropertyPath source;
        readonly PropertyPath target;
        readonly BindingMode mode;
        readonly TSource fallbackValue;
        readonly TSource targetNullValue;
        Action onSourceChanged;
        bool updating;
        bool detached;

        internal Binding(Expression<Func<TSource>> sourcePropertyExpression, Expression<Func<TTarget>> targetPropertyExpression, BindingMode mode, TSource fallbackValue, TSource targetNullValue)
        {
            this.mode = mode;
            this.fallbackValue = fallbackValue;
            this.targetNullValue = targetNullValue;
            source = new PropertyPath(sourcePropertyExpression.Body, OnSourceChanged);
            if (targetPropertyExpression != null)
            {
                target = new PropertyPath(targetPropertyExpression.Body, null);
                if (mode == BindingMode.TwoWay)
                    target.ListenToLeafEvent(OnTargetChanged);
            }
            if (mode != BindingMode.OneTime)
                source.Listen();
            ForceUpdateValueFromSourceToTarget();
        }

        public TSource Value
        {
            get
            {
                try
                {
                    var value = source.GetValue();
                    return value == null ? targetNullValue : (TSource)value;
                }
                catch (NullReferenceException)
                {
                    return fallbackValue;
                }
            }
        }

        /// <summary>Runs the action now and each time the source changes.</summary>
        public Binding<TSource, TTarget> WhenSourceChanges(Action callback)
        {
            onSourceChanged = callback;
            OnUiThread(() =>
            {
                if (!detached)
                    callback();
            });
            return this;
        }

        public override void ForceUpdateValueFromSourceToTarget()
        {
            if (target == null || updating)
                return;
            updating = true;
            try
            {
                target.SetValue(Convert(Value, typeof(TTarget)));
            }
            finally
            {
                updating = false;
            }
        }

        public override void Detach()
        {
            detached = true;
            source.Unlisten();
            target?.Unlisten();
        }

        void OnSourceChanged()
        {
            OnUiThread(() =>
            {
                if (detached)
                    return;
                if (mode != BindingMode.OneTime)
                    ForceUpdateValueFromSourceToTarget();
                onSourceChanged?.Invoke();
            });
        }

        void OnTargetChanged()
        {
            if (updating || detached)
                return;
            updating = true;
            try
            {
                source.SetValue(Convert(target.GetValue(), typeof(TSource)));
            }
            finally
            {
                updating = false;
            }
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value.ToString();
            return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, System.Globalization.CultureInfo.InvariantCulture);
        }

        static void OnUiThread(Action action)
        {
            var looper = Looper.MainLooper;
            if (looper.Thread == null || looper.IsCurrentThread)
                action();
            else
                looper.Post(action);
        }
    }

    /// <summary>A chain of property (or field) accesses, each owner evaluated from the expression.</summary>
    sealed class PropertyPath
    {
        readonly List<MemberExpression> members = new List<MemberExpression>();
        readonly Expression leaf;
        readonly Action changed;
        readonly List<Action> unsubscribe = new List<Action>();

        public PropertyPath(Expression body, Action changed)
        {
            leaf = body is UnaryExpression u && u.NodeType == ExpressionType.Convert ? u.Operand : body;
            this.changed = changed;
            var e = leaf;
            while (e is MemberExpression m)
            {
                members.Insert(0, m);
                e = m.Expression;
            }
        }

        MemberExpression Leaf => leaf as MemberExpression ?? throw new ArgumentException("A binding needs a property path: " + leaf);

        static object Evaluate(Expression e) => e == null ? null : Expression.Lambda<Func<object>>(Expression.Convert(e, typeof(object))).Compile()();

        public object GetValue() => Evaluate(leaf);

        public void SetValue(object value)
        {
            var owner = Evaluate(Leaf.Expression);
            if (owner == null && Leaf.Expression != null)
                return;
            switch (Leaf.Member)
            {
                case PropertyInfo p:
                    p.SetValue(owner, value);
                    break;
                case FieldInfo f:
                    f.SetValue(owner, value);
                    break;
            }
        }

        /// <summary>Listens to PropertyChanged of every owner on the path; a change higher up listens anew.</summary>
        public void Listen()
        {
            Unlisten();
            for (var i = 0; i < members.Count; i++)
            {
                object owner;
                try
                {
                    owner = Evaluate(members[i].Expression);
                }
                catch (NullReferenceException)
                {
                    break;
                }
                if (owner is INotifyPropertyChanged npc)
                {
                    var name = members[i].Member.Name;
                    var isLeaf = i == members.Count - 1;
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != name)
                            return;
                        if (!isLeaf)
                            Listen();
                        changed?.Invoke();
                    };
                    npc.PropertyChanged += handler;
                    unsubscribe.Add(() => npc.PropertyChanged -= handler);
                }
            }
        }

        /// <summary>Listens to the leaf owner's change event for the property (TextChanged for Text, CheckedChange for Checked, ...).</summary>
        public void ListenToLeafEvent(Action onChange)
        {
            var owner = Evaluate(Leaf.Expression);
            if (owner == null)
                return;
            var name = Leaf.Member.Name;
            var ev = owner.GetType().GetEvent(name + "Changed") ?? owner.GetType().GetEvent(name + "Change");
            if (ev != null)
            {
                var relay = new EventRelay(onChange);
                var handler = Delegate.CreateDelegate(ev.EventHandlerType, relay, typeof(EventRelay).GetMethod(nameof(EventRelay.Raise)));
                ev.AddEventHandler(owner, handler);
                unsubscribe.Add(() => ev.RemoveEventHandler(owner, handler));
            }
            else if (owner is INotifyPropertyChanged npc)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        onChange();
                };
                npc.PropertyChanged += handler;
                unsubscribe.Add(() => npc.PropertyChanged -= handler);
            }
        }

        public void Unlisten()
        {
            foreach (var u in unsubscribe)
                u();
            unsubscribe.Clear();
        }

        sealed class EventRelay
        {
            readonly Action action;

            public EventRelay(Action action)
            {
                this.action = action;
            }

            public void Raise(object sender, EventArgs e) => action();
        }
    }

    public static class Extensions
    {
        /// <summary>Watches a source property path (see WhenSourceChanges).</summary>
        public static Binding<TSource, TSource> SetBinding<TSource>(this object source, Expression<Func<TSource>> sourcePropertyExpression)
        {
            return new Binding<TSource, TSource>(sourcePropertyExpression, null, BindingMode.OneWay, default(TSource), default(TSource));
        }

        /// <summary>Binds a source property path to a target property path.</summary>
        public static Binding<TSource, TTarget> SetBinding<TSource, TTarget>(this object source, Expression<Func<TSource>> sourcePropertyExpression, Expression<Func<TTarget>> targetPropertyExpression, BindingMode mode = BindingMode.Default, TSource fallbackValue = default(TSource), TSource targetNullValue = default(TSource))
        {
            return new Binding<TSource, TTarget>(sourcePropertyExpression, targetPropertyExpression, mode, fallbackValue, targetNullValue);
        }
    }
}

namespace GalaSoft.MvvmLight.Views
{
    /// <summary>Navigates between activities registered by page key; a parameter travels with the intent.</summary>
    public class NavigationService : INavigationService
    {
        public const string RootPageKey = "-- ROOT --";
        public const string ParameterKeyName = "ParameterKey";

        static readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<string, Type> pages = new Dictionary<string, Type>();

        public string CurrentPageKey { get; private set; } = RootPageKey;

        public void Configure(string key, Type activityType)
        {
            lock (pages)
                pages[key] = activityType;
        }

        /// <summary>
        /// Finishes the newest activity outright. MVVM Light's GoBack instead calls the current
        /// activity's OnBackPressed, so an OnBackPressed override in the app does not run here.
        /// </summary>
        public void GoBack()
        {
            var top = Android.Host.Device.Current.Activities.LastOrDefault();
            top?.Finish();
        }

        public void NavigateTo(string pageKey) => NavigateTo(pageKey, null);

        public void NavigateTo(string pageKey, object parameter)
        {
            Type type;
            lock (pages)
            {
                if (!pages.TryGetValue(pageKey, out type))
                    throw new ArgumentException("No such page: " + pageKey + ". Did you forget to call NavigationService.Configure?", nameof(pageKey));
            }
            // Starts the activity from the application context with the NewTask flag. MVVM Light
            // starts it from its current activity, without that flag.
            var context = Application.Context;
            var intent = new Intent(context, type);
            intent.AddFlags(ActivityFlags.NewTask);
            if (parameter != null)
            {
                var id = Guid.NewGuid().ToString();
                lock (parameters)
                    parameters[id] = parameter;
                intent.PutExtra(ParameterKeyName, id);
            }
            CurrentPageKey = pageKey;
            context.StartActivity(intent);
        }

        /// <summary>The parameter handed to NavigateTo for the activity started by this intent.</summary>
        public object GetAndRemoveParameter(Intent intent)
        {
            var id = intent?.GetStringExtra(ParameterKeyName);
            if (id == null)
                return null;
            lock (parameters)
            {
                parameters.TryGetValue(id, out var value);
                parameters.Remove(id);
                return value;
            }
        }
    }
}
