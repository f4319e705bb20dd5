// Stand-in for Android.Content.Res.Resources: values by id and name from the resource table, for the configured locale.
using System.Text;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>The app's resources under one configuration.</summary>
    public partial class Resources : Java.Lang.Object
    {
        private static Resources _app;

        internal Resources(Configuration configuration) => Configuration = configuration;

        /// <summary>The app's resources under the default configuration.</summary>
        internal static Resources App => _app ?? (_app = new Resources(new Configuration()));

        /// <summary>The current configuration.</summary>
        public Configuration Configuration { get; private set; }

        /// <summary>The window's metrics.</summary>
        public DisplayMetrics DisplayMetrics { get; private set; } = new DisplayMetrics();

        /// <summary>Applies a new configuration.</summary>
        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            Configuration = new Configuration(config);
            DisplayMetrics = metrics ?? DisplayMetrics;
        }

        /// <summary>The id of a resource by name and type ("string", "layout", ...), or 0.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.GetId(defType, name);

        /// <summary>A string resource.</summary>
        public string GetString(int id) => Unescape((string) Value(id, "string"));

        /// <summary>A string resource as text.</summary>
        public string GetText(int id) => GetString(id);

        /// <summary>A string array resource.</summary>
        public string[] GetStringArray(int id)
        {
            var items = (string[]) ((string[]) Value(id, "array")).Clone();
            for (var i = 0; i < items.Length; i++) items[i] = Unescape(Resolve(items[i]));
            return items;
        }

        /// <summary>A theme over these resources.</summary>
        public Theme NewTheme() => new Theme(this);

        /// <summary>The value of a resource of the given type, references followed.</summary>
        internal object Value(int id, string type)
        {
            var (kind, name) = ResourceTable.GetName(id);
            var value = kind == type ? ResourceTable.GetValue(kind + "/" + name, Configuration.Locale) : null;
            if (value == null) throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + kind + "/" + name + ")");
            return value is string s ? Resolve(s) : value;
        }

        /// <summary>Follows a reference such as "@string/name"; other text is returned as it is.</summary>
        internal string Resolve(string value)
        {
            for (var depth = 0; value != null && value.StartsWith("@") && value.Contains("/") && depth < 10; depth++)
            {
                var key = value.Substring(1).Replace("+", "");
                if (key.StartsWith("android:")) return value;
                value = ResourceTable.GetValue(key, Configuration.Locale) as string;
            }
            return value;
        }

        /// <summary>Android string escapes: surrounding quotes, \n, \t, \', \", \\ and \@.</summary>
        private static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            var sb = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length)
                {
                    sb.Append(s[i]);
                    continue;
                }
                var c = s[++i];
                sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
            }
            return sb.ToString();
        }

        /// <summary>A resource was not found.</summary>
        public partial class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string message) : base(message) { }
        }

        /// <summary>A theme: reads styled attributes.</summary>
        public sealed partial class Theme : Java.Lang.Object
        {
            private readonly Resources _resources;

            internal Theme(Resources resources) => _resources = resources;

            /// <summary>The values that a view's attributes give for a styleable's attributes (by attribute name, any namespace).</summary>
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            {
                var names = new string[attrs.Length];
                var values = new string[attrs.Length];
                var raw = new string[attrs.Length];
                for (var i = 0; i < attrs.Length; i++)
                {
                    names[i] = ResourceTable.GetName(attrs[i]).Name;
                    for (var j = 0; set != null && j < set.AttributeCount; j++)
                    {
                        var attrName = set.GetAttributeName(j);
                        if (attrName.Substring(attrName.IndexOf(':') + 1) != names[i]) continue;
                        raw[i] = set.GetAttributeValue(j);
                        values[i] = _resources.Resolve(raw[i]);
                    }
                }
                return new TypedArray(names, values, raw, _resources);
            }
        }
    }
}
