// Stand-in for Android.Views.LayoutInflater: builds views from Resources/layout/<name>.xml in the output folder.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    /// <summary>Builds views from layout resources.</summary>
    public partial class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private LayoutInflater(Context context) => Context = context;

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>
        /// Builds the layout's views: element names are widget names (Android.Widget, Android.Views) or full class names;
        /// the view gets its id, size, text, tag and visibility, and its attributes through its IAttributeSet constructor.
        /// Returns root when the views were added to it, else the layout's top view.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = ResourceTable.GetName(resource).Name;
            var file = Path.Combine(ResourceTable.Root, "layout", name + ".xml");
            if (!File.Exists(file)) throw new Resources.NotFoundException("Layout file not found: " + file);
            var top = XDocument.Load(file).Root;
            if (top.Name.LocalName == "merge")
            {
                foreach (var child in top.Elements()) Build(child, root);
                return root;
            }
            var view = Build(top, attachToRoot ? root : null, root);
            return attachToRoot && root != null ? root : view;
        }

        private View Build(XElement element, ViewGroup parent, ViewGroup sizeParent = null)
        {
            var attrs = new XmlAttributeSet(element);
            var view = Create(element.Name.LocalName, attrs);
            var res = Context.Resources;
            var id = (string) element.Attribute(AndroidNs + "id");
            if (id != null) view.Id = ResourceTable.GetId("id", id.Substring(id.IndexOf('/') + 1));
            var text = (string) element.Attribute(AndroidNs + "text");
            if (text != null && view is TextView textView) textView.Text = res.Resolve(text);
            var tag = (string) element.Attribute(AndroidNs + "tag");
            if (tag != null) view.Tag = res.Resolve(tag);
            var visibility = (string) element.Attribute(AndroidNs + "visibility");
            if (visibility != null) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if (view is LinearLayout linear && (string) element.Attribute(AndroidNs + "orientation") == "vertical") linear.Orientation = Orientation.Vertical;
            view.LayoutParameters = LayoutParams(element, parent ?? sizeParent);
            parent?.AddView(view);
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements()) Build(child, group);
            }
            return view;
        }

        private View Create(string name, IAttributeSet attrs)
        {
            var type = name.Contains('.')
                ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                : typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
            if (type == null) throw new InvalidOperationException("Binary XML: Error inflating class " + name);
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            return (View) (withAttrs != null ? withAttrs.Invoke(new object[] { Context, attrs }) : Activator.CreateInstance(type, Context));
        }

        private ViewGroup.LayoutParams LayoutParams(XElement e, ViewGroup parent)
        {
            int Size(string attr)
            {
                var value = Context.Resources.Resolve((string) e.Attribute(AndroidNs + attr));
                switch (value)
                {
                    case null: return 0;
                    case "match_parent":
                    case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
                    case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
                }
                var number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
                var amount = float.Parse(number, CultureInfo.InvariantCulture);
                return (int) (value.EndsWith("px") ? amount : amount * Context.Resources.DisplayMetrics.Density);
            }

            int width = Size("layout_width"), height = Size("layout_height");
            if (parent is LinearLayout)
            {
                var weight = (string) e.Attribute(AndroidNs + "layout_weight");
                return new LinearLayout.LayoutParams(width, height, weight == null ? 0 : float.Parse(weight, CultureInfo.InvariantCulture));
            }
            if (parent is RelativeLayout)
            {
                var lp = new RelativeLayout.LayoutParams(width, height);
                foreach (var attr in e.Attributes().Where(a => a.Name.Namespace == AndroidNs && a.Name.LocalName.StartsWith("layout_")))
                {
                    if (RelativeLayout.LayoutParams.RuleNames.TryGetValue(attr.Name.LocalName, out var rule))
                    {
                        if (attr.Value == "true") lp.AddRule(rule);
                        else if (attr.Value.StartsWith("@")) lp.AddRule(rule, ResourceTable.GetId("id", attr.Value.Substring(attr.Value.IndexOf('/') + 1)));
                    }
                }
                var margin = (string) e.Attribute(AndroidNs + "layout_marginBottom");
                if (margin != null) lp.BottomMargin = Size("layout_marginBottom");
                return lp;
            }
            return new ViewGroup.MarginLayoutParams(width, height);
        }

        /// <summary>The attributes of a layout element.</summary>
        private sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
            private readonly XAttribute[] _attributes;

            public XmlAttributeSet(XElement element) => _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();

            public int AttributeCount => _attributes.Length;

            public string GetAttributeName(int index)
            {
                var name = _attributes[index].Name;
                return name.Namespace == XNamespace.None ? name.LocalName : (name.Namespace == AndroidNs ? "android:" : "app:") + name.LocalName;
            }

            public string GetAttributeValue(int index) => _attributes[index].Value;

            public string GetAttributeValue(string namespaceURI, string name) =>
                _attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceURI == null || a.Name.NamespaceName == namespaceURI))?.Value;
        }
    }
}
