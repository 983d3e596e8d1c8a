// Stand-in runtime part: LayoutInflater's work — builds views from the app's Resources/layout/NAME.xml. Element
// names map to the stand-in view types (plain names to Android.Widget/Views/Webkit, java names such as
// android.support.v7.widget.RecyclerView to their binding namespaces, the app's own views by [Register] name or
// class name); unknown elements become a plain ViewGroup or View. <include> and <merge> are supported.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    internal static class Inflater
    {
        static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

        static readonly (string java, string cs)[] packages =
        {
            ("android.support.v7.widget.", "Android.Support.V7.Widget."),
            ("android.support.v7.app.", "Android.Support.V7.App."),
            ("android.support.v4.view.", "Android.Support.V4.View."),
            ("android.support.v4.widget.", "Android.Support.V4.Widget."),
            ("android.support.design.widget.", "Android.Support.Design.Widget."),
            ("androidx.appcompat.widget.", "Android.Support.V7.Widget."),
            ("androidx.recyclerview.widget.", "Android.Support.V7.Widget."),
            ("androidx.cardview.widget.", "Android.Support.V7.Widget."),
            ("androidx.viewpager.widget.", "Android.Support.V4.View."),
            ("androidx.drawerlayout.widget.", "Android.Support.V4.Widget."),
            ("androidx.core.widget.", "Android.Support.V4.Widget."),
            ("androidx.coordinatorlayout.widget.", "Android.Support.Design.Widget."),
            ("com.google.android.material.tabs.", "Android.Support.Design.Widget."),
            ("com.google.android.material.floatingactionbutton.", "Android.Support.Design.Widget."),
            ("com.google.android.material.appbar.", "Android.Support.Design.Widget."),
            ("com.google.android.gms.", "Android.Gms."),
            ("android.widget.", "Android.Widget."),
            ("android.view.", "Android.Views."),
            ("android.webkit.", "Android.Webkit."),
        };

        internal static Type ResolveViewType(string name)
        {
            lock (cache)
                if (cache.TryGetValue(name, out var hit)) return hit;
            Type found = Find(name);
            lock (cache) cache[name] = found;
            return found;
        }

        static Type Find(string name)
        {
            var stub = typeof(Inflater).Assembly;
            bool IsView(Type t) => t != null && typeof(View).IsAssignableFrom(t) && !t.IsAbstract;
            if (!name.Contains('.'))
            {
                foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                {
                    var t = stub.GetType(ns + name);
                    if (IsView(t)) return t;
                }
            }
            else
            {
                foreach (var (java, cs) in packages)
                    if (name.StartsWith(java))
                    {
                        var t = stub.GetType(cs + Capitalize(name.Substring(java.Length)));
                        if (IsView(t)) return t;
                    }
                string capital = string.Join(".", name.Split('.').Select(Capitalize));
                var byName = stub.GetType(capital);
                if (IsView(byName)) return byName;
            }
            // the app's own views: [Register] name, full name, then simple name
            var appViews = Host.AppTypes().Where(IsView).ToList();
            var reg = appViews.FirstOrDefault(t => t.GetCustomAttribute<Android.Runtime.RegisterAttribute>()?.Name?.Replace('/', '.') == name);
            if (reg != null) return reg;
            var full = appViews.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
            if (full != null) return full;
            string simple = name.Substring(name.LastIndexOf('.') + 1);
            var same = appViews.FirstOrDefault(t => t.Name == simple);
            if (same != null) return same;
            return stub.GetTypes().FirstOrDefault(t => IsView(t) && t.IsPublic && t.Name == simple);
        }

        static string Capitalize(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);

        internal static View Construct(Type type, Context context, XmlAttributeSet attrs)
        {
            var withAttrs = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            try
            {
                if (withAttrs != null) return (View)withAttrs.Invoke(new object[] { context, attrs });
                var plain = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
                if (plain == null) throw new InvalidOperationException("View type " + type.FullName + " has no (Context) or (Context, IAttributeSet) constructor");
                var v = (View)plain.Invoke(new object[] { context });
                if (attrs != null) v.ApplyAttributes(attrs);
                return v;
            }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        internal static View Inflate(Context context, int layoutId, ViewGroup root, bool attachToRoot)
        {
            var framework = FrameworkLayout(context, layoutId);
            if (framework != null) return Attach(framework, root, attachToRoot);
            var element = AppResources.LoadXml("layout", layoutId, out string name);
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new Android.Views.InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(context, element, root);
                return root;
            }
            var view = CreateTree(context, element, root);
            return Attach(view, root, attachToRoot);
        }

        static View Attach(View view, ViewGroup root, bool attach)
        {
            if (root != null)
            {
                var p = view.LayoutParameters ?? root.DefaultParams();
                view.LayoutParameters = root.ConvertParams(p);
                if (attach) { root.AddView(view, view.LayoutParameters); return root; }
            }
            return view;
        }

        static View FrameworkLayout(Context context, int id)
        {
            switch (id)
            {
                case Android.Resource.Layout.SimpleListItem1:
                case Android.Resource.Layout.SimpleSpinnerItem:
                case Android.Resource.Layout.SimpleSpinnerDropDownItem:
                case Android.Resource.Layout.SimpleDropDownItem1Line:
                    return new TextView(context) { Id = Android.Resource.Id.Text1 };
                case Android.Resource.Layout.SimpleListItemSingleChoice:
                    return new CheckedTextView(context) { Id = Android.Resource.Id.Text1 };
            }
            return null;
        }

        static View CreateTree(Context context, XElement e, ViewGroup parent)
        {
            string name = e.Name.LocalName;
            if (name == "view") name = (string)e.Attribute("class") ?? "View";
            var attrs = new XmlAttributeSet(e);
            Type type = name == "fragment" ? typeof(FrameLayout) : ResolveViewType(name);
            if (type == null) type = e.HasElements ? typeof(ViewGroup) : typeof(View);
            var view = Construct(type, context, attrs);
            view.LayoutParameters = ReadParams(e, parent);
            if (view is ViewGroup group) AddChildren(context, e, group);
            else if (e.HasElements && type == typeof(View)) { }
            view.FinishInflate();
            return view;
        }

        static ViewGroup.LayoutParams ReadParams(XElement e, ViewGroup parent)
        {
            int Size(string v) => v == "match_parent" || v == "fill_parent" ? ViewGroup.LayoutParams.MatchParent : v == "wrap_content" || v == null ? ViewGroup.LayoutParams.WrapContent : (int)AppResources.ParseDimension(AppResources.Resolve(v));
            var p = new ViewGroup.LayoutParams(Size((string)e.Attribute(AppResources.AndroidNs + "layout_width")), Size((string)e.Attribute(AppResources.AndroidNs + "layout_height")));
            var converted = parent != null ? parent.ConvertParams(p) : p;
            if (converted is LinearLayout.LayoutParams lp && float.TryParse((string)e.Attribute(AppResources.AndroidNs + "layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var w)) lp.Weight = w;
            return converted;
        }

        static void AddChildren(Context context, XElement parentElement, ViewGroup parent)
        {
            foreach (var child in parentElement.Elements())
            {
                string name = child.Name.LocalName;
                if (name == "requestFocus" || name == "tag") continue;
                if (name == "include")
                {
                    var r = AppResources.ParseRef((string)child.Attribute("layout"));
                    if (r == null) throw new Android.Views.InflateException("<include> without a valid layout reference");
                    int id = AppResources.IdOf("layout", r.Value.name);
                    if (id == 0) throw new Android.Views.InflateException("layout " + r.Value.name + " not found");
                    var included = AppResources.LoadXml("layout", id, out _);
                    if (included.Name.LocalName == "merge") { AddChildren(context, included, parent); continue; }
                    var v = CreateTree(context, included, parent);
                    string idAttr = (string)child.Attribute(AppResources.AndroidNs + "id");
                    if (idAttr != null) v.Id = AppResources.ResolveId(idAttr);
                    string vis = (string)child.Attribute(AppResources.AndroidNs + "visibility");
                    if (vis != null) v.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                    if (child.Attribute(AppResources.AndroidNs + "layout_width") != null) v.LayoutParameters = ReadParams(child, parent);
                    parent.AddView(v, v.LayoutParameters);
                    continue;
                }
                var view = CreateTree(context, child, parent);
                parent.AddView(view, view.LayoutParameters);
            }
        }
    }
}

namespace Android.Views
{
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException() { }
        public InflateException(string message) : base(message) { }
    }
}
