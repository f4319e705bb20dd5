// Stand-in for Android.Views.LayoutInflater: builds views from Resources/layout/<name>.xml in the output folder (stand-in widgets by short or full name, the app's views by full name), with Activity.SetContentView and the layout_inflater service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    /// <summary>Builds view trees from layout resources.</summary>
    public partial class LayoutInflater : Java.Lang.Object
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        protected LayoutInflater(Context context) => Context = context;

        /// <summary>The context views are made with.</summary>
        public Context Context { get; }

        /// <summary>The inflater of a context (the service's, made for this context so that views get it).</summary>
        public static LayoutInflater From(Context context)
        {
            var inflater = context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater ?? new LayoutInflater(context);
            return inflater.Context == context ? inflater : inflater.CloneInContext(context);
        }

        /// <summary>An inflater like this one for another context.</summary>
        public virtual LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext);

        [ModuleInitializer]
        internal static void Register() => AppHost.SystemServices[Context.LayoutInflaterService] = c => new LayoutInflater(c);

        /// <summary>Inflates a layout; with a root, the views are added to it and the root is returned.</summary>
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Inflates a layout; a root gives the layout params (and takes the views when attachToRoot).</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = ResourceTable.GetName(resource).Name;
            var file = Path.Combine(ResourceTable.Root, "layout", name + ".xml");
            if (!File.Exists(file)) throw new Resources.NotFoundException("Layout resource not found: " + file);
            var element = XDocument.Load(file).Root;
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root);
                return root;
            }
            var view = CreateView(element);
            var @params = root == null ? null : LayoutParamsFor(root, element);
            if (root != null && attachToRoot) root.AddView(view, @params);
            else view.LayoutParameters = @params;
            return root != null && attachToRoot ? root : view;
        }

        private void InflateChildren(XElement element, ViewGroup parent)
        {
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName == "include")
                {
                    Include(child, parent);
                    continue;
                }
                var view = CreateView(child);
                parent.AddView(view, LayoutParamsFor(parent, child));
            }
        }

        /// <summary>An include adds the layout it names; its id and layout attributes override the included root's.</summary>
        private void Include(XElement include, ViewGroup parent)
        {
            var layout = ResourceTable.GetId("layout", Attr(include, "layout").Substring("@layout/".Length));
            var before = parent.ChildCount;
            var isMerge = XDocument.Load(Path.Combine(ResourceTable.Root, "layout", ResourceTable.GetName(layout).Name + ".xml")).Root.Name.LocalName == "merge";
            Inflate(layout, parent, true);
            if (isMerge || parent.ChildCount == before) return;
            var view = parent.GetChildAt(parent.ChildCount - 1);
            var id = Attr(include, "id");
            if (id != null) view.Id = AttributeValues.Id(id);
            if (Attr(include, "layout_width") != null) view.LayoutParameters = LayoutParamsFor(parent, include);
            var visibility = Attr(include, "visibility");
            if (visibility != null) view.Visibility = AttributeValues.Visibility(visibility);
        }

        /// <summary>Makes the view of an element through its (Context, IAttributeSet) constructor, then its children.</summary>
        private View CreateView(XElement element)
        {
            var attrs = new XmlAttributeSet(element);
            var type = TypeOf(element.Name.LocalName == "view" ? Attr(element, "class") : element.Name.LocalName);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            View view;
            try
            {
                view = ctor != null ? (View) ctor.Invoke(new object[] { Context, attrs }) : (View) Activator.CreateInstance(type, Context);
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            if (view is ViewGroup group) InflateChildren(element, group);
            return view;
        }

        /// <summary>A view type by full name (any case, the app's and the stand-in's), else a short name of Android.Widget or Android.Views.</summary>
        private static Type TypeOf(string name)
        {
            lock (Types)
            {
                if (Types.TryGetValue(name, out var known)) return known;
                var candidates = name.Contains('.') ? new[] { name } : new[] { "Android.Widget." + name, "Android.Views." + name };
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && candidates.Any(c => string.Equals(t.FullName, c, StringComparison.OrdinalIgnoreCase)));
                return Types[name] = type ?? throw new InflateException("Binary XML file: Error inflating class " + name);
            }
        }

        /// <summary>The layout params that the parent's kind reads from an element's layout_ attributes.</summary>
        private ViewGroup.LayoutParams LayoutParamsFor(ViewGroup parent, XElement element)
        {
            var width = AttributeValues.Size(Context, Attr(element, "layout_width"));
            var height = AttributeValues.Size(Context, Attr(element, "layout_height"));
            var @params = parent.CreateLayoutParams(width, height);
            if (@params is ViewGroup.MarginLayoutParams margins)
            {
                var all = Attr(element, "layout_margin");
                int Margin(string side) => AttributeValues.Size(Context, Attr(element, "layout_margin" + side) ?? all ?? "0");
                margins.SetMargins(Margin("Left"), Margin("Top"), Margin("Right"), Margin("Bottom"));
            }
            var gravity = Attr(element, "layout_gravity");
            switch (@params)
            {
                case LinearLayout.LayoutParams linear:
                    var weight = Attr(element, "layout_weight");
                    if (weight != null) linear.Weight = float.Parse(weight, CultureInfo.InvariantCulture);
                    if (gravity != null) linear.Gravity = AttributeValues.Gravity(gravity);
                    break;
                case FrameLayout.LayoutParams frame:
                    if (gravity != null) frame.Gravity = AttributeValues.Gravity(gravity);
                    break;
                case RelativeLayout.LayoutParams relative:
                    foreach (LayoutRules rule in Enum.GetValues(typeof(LayoutRules)))
                    {
                        if (rule == LayoutRules.TrueValue) continue;
                        var value = Attr(element, RuleAttribute(rule));
                        if (value == "true") relative.AddRule(rule);
                        else if (value != null && value.StartsWith("@")) relative.AddRule(rule, AttributeValues.Id(value));
                    }
                    break;
            }
            return @params;
        }

        /// <summary>The layout attribute of a rule: AlignParentBottom → layout_alignParentBottom, LeftOf → layout_toLeftOf, Below → layout_below.</summary>
        private static string RuleAttribute(LayoutRules rule)
        {
            var name = rule.ToString();
            if (rule == LayoutRules.LeftOf || rule == LayoutRules.RightOf || rule == LayoutRules.StartOf || rule == LayoutRules.EndOf) name = "To" + name;
            return "layout_" + char.ToLowerInvariant(name[0]) + name.Substring(1);
        }

        private static string Attr(XElement element, string name) =>
            (string) element.Attributes().FirstOrDefault(a => a.Name.LocalName == name && !a.IsNamespaceDeclaration);
    }

    /// <summary>A layout could not be inflated.</summary>
    public partial class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    /// <summary>The attributes of a layout element.</summary>
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        private readonly XAttribute[] _attributes;
        private readonly XElement _element;

        public XmlAttributeSet(XElement element)
        {
            _element = element;
            _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
        }

        public int AttributeCount => _attributes.Length;

        public string GetAttributeName(int index)
        {
            var name = _attributes[index].Name;
            var prefix = name.Namespace == XNamespace.None ? null : _element.GetPrefixOfNamespace(name.Namespace);
            return prefix == null ? name.LocalName : prefix + ":" + name.LocalName;
        }

        public string GetAttributeValue(int index) => _attributes[index].Value;

        public string GetAttributeValue(string namespaceURI, string name) =>
            (string) _attributes.FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName == (namespaceURI ?? ""));
    }

    /// <summary>Reads the plain attribute values of layouts.</summary>
    internal static class AttributeValues
    {
        /// <summary>The value of an attribute by its name after the ':' (any namespace), or null.</summary>
        public static string Get(IAttributeSet set, string name)
        {
            for (var i = 0; set != null && i < set.AttributeCount; i++)
            {
                var attr = set.GetAttributeName(i);
                if (attr.Substring(attr.IndexOf(':') + 1) == name) return set.GetAttributeValue(i);
            }
            return null;
        }

        /// <summary>"@+id/x" or "@id/x" → Resource.Id.x.</summary>
        public static int Id(string value)
        {
            var name = value.Substring(value.IndexOf('/') + 1);
            var id = ResourceTable.GetId("id", name);
            return id != 0 ? id : throw new Resources.NotFoundException("No id resource named " + name);
        }

        /// <summary>"@type/name" → the id of that resource (0 if none).</summary>
        public static int Reference(string value)
        {
            var slash = value.IndexOf('/');
            return ResourceTable.GetId(value.Substring(1, slash - 1), value.Substring(slash + 1));
        }

        /// <summary>A text: "@string/x" read as a string resource, other text as it is.</summary>
        public static string Text(Context context, string value)
        {
            if (!value.StartsWith("@string/")) return value;
            var id = ResourceTable.GetId("string", value.Substring("@string/".Length));
            return id != 0 ? context.Resources.GetString(id) : value;
        }

        /// <summary>match_parent, wrap_content, or a dimension (px, dp, sp, pt, in, mm; "@dimen/x" followed) in pixels.</summary>
        public static int Size(Context context, string value)
        {
            value = context.Resources.Resolve(value)?.Trim();
            switch (value)
            {
                case null:
                case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
                case "match_parent":
                case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
            }
            var metrics = context.Resources.DisplayMetrics;
            var unit = new string(value.SkipWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            var number = float.Parse(value.Substring(0, value.Length - unit.Length), CultureInfo.InvariantCulture);
            switch (unit)
            {
                case "dp":
                case "dip": return (int) (number * metrics.Density + 0.5f);
                case "sp": return (int) (number * metrics.ScaledDensity + 0.5f);
                case "pt": return (int) (number * metrics.DensityDpi / 72f + 0.5f);
                case "in": return (int) (number * metrics.DensityDpi + 0.5f);
                case "mm": return (int) (number * metrics.DensityDpi / 25.4f + 0.5f);
                default: return (int) number;
            }
        }

        public static ViewStates Visibility(string value) =>
            value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;

        /// <summary>"center_vertical|right" → the gravity flags.</summary>
        public static GravityFlags Gravity(string value) =>
            value.Split('|').Aggregate(GravityFlags.NoGravity, (flags, part) => flags | (GravityFlags) Enum.Parse(typeof(GravityFlags), part.Trim().Replace("_", ""), true));

        /// <summary>Sets the attributes every view reads: id, tag, visibility, a drawable or colour background.</summary>
        public static void ApplyView(View view, IAttributeSet attrs)
        {
            var id = Get(attrs, "id");
            if (id != null) view.Id = Id(id);
            var tag = Get(attrs, "tag");
            if (tag != null) view.Tag = new Java.Lang.String(Text(view.Context, tag));
            var visibility = Get(attrs, "visibility");
            if (visibility != null) view.Visibility = Visibility(visibility);
            var background = Get(attrs, "background");
            if (background != null && (background.StartsWith("@drawable/") || background.StartsWith("@color/")))
                view.Background = view.Context.GetDrawable(Reference(background));
        }
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        /// <summary>The name of the layout inflater service.</summary>
        public const string LayoutInflaterService = "layout_inflater";

        /// <summary>The name of the window service.</summary>
        public const string WindowService = "window";
    }
}

namespace Android.App
{
    public partial class Activity
    {
        /// <summary>Inflates a layout as the activity's content.</summary>
        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);

        /// <summary>Sets a view as the activity's content.</summary>
        public virtual void SetContentView(Android.Views.View view) => Window.SetContentView(view);

        /// <summary>Finds a view of the activity's content by id.</summary>
        public Android.Views.View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : Android.Views.View => (T) Window.FindViewById(id);
    }
}
