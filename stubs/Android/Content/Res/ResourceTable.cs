// Stand-in for the packaged resource table: names of ids from the Resource classes, values from Resources/values*/*.xml in the output folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    /// <summary>Resource ids, names and values of the app and its libraries.</summary>
    internal static partial class ResourceTable
    {
        /// <summary>Resource class nested type → resource type name.</summary>
        private static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
        {
            ["String"] = "string", ["Array"] = "array", ["Attribute"] = "attr", ["Styleable"] = "styleable", ["Id"] = "id",
            ["Layout"] = "layout", ["Drawable"] = "drawable", ["Color"] = "color", ["Dimension"] = "dimen", ["Style"] = "style",
            ["Raw"] = "raw", ["Integer"] = "integer", ["Boolean"] = "bool", ["Xml"] = "xml", ["Mipmap"] = "mipmap",
            ["Interpolator"] = "interpolator", ["Animation"] = "anim", ["Animator"] = "animator", ["Menu"] = "menu", ["Font"] = "font",
        };

        private static readonly object Lock = new object();
        private static int _assemblyCount;
        private static Dictionary<int, (string Type, string Name)> _names;
        private static Dictionary<string, int> _ids;
        private static Dictionary<string, Dictionary<string, object>> _values;

        /// <summary>The resources folder in the output folder.</summary>
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        private static void Scan()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (_names != null && assemblies.Length == _assemblyCount) return;
            _assemblyCount = assemblies.Length;
            _names = new Dictionary<int, (string, string)>();
            _ids = new Dictionary<string, int>();
            foreach (var asm in assemblies)
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var resource in types.Where(t => t.Name == "Resource" && !t.IsNested && t.Namespace != "Android"))
                {
                    foreach (var nested in resource.GetNestedTypes())
                    {
                        if (!Kinds.TryGetValue(nested.Name, out var type)) continue;
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        {
                            var id = (int) field.GetValue(null);
                            _ids[type + "/" + field.Name] = id;
                            if (type != "styleable") _names[id] = (type, field.Name);
                        }
                    }
                }
            }
        }

        /// <summary>The id of a resource by type and name (a '.' in the name is '_' in the field), or 0.</summary>
        public static int GetId(string type, string name)
        {
            lock (Lock)
            {
                Scan();
                return _ids.TryGetValue(type + "/" + name.Replace('.', '_'), out var id) ? id : 0;
            }
        }

        /// <summary>The type and name of a resource id.</summary>
        public static (string Type, string Name) GetName(int id)
        {
            lock (Lock)
            {
                Scan();
                if (!_names.TryGetValue(id, out var name)) _names = null;
                Scan();
                return _names.TryGetValue(id, out name) ? name : throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
        }

        /// <summary>A value ("type/name") for a locale, from values-ll-rCC, values-ll, then values; null if absent.</summary>
        public static object GetValue(string key, Java.Util.Locale locale)
        {
            lock (Lock)
            {
                if (_values == null) LoadValues();
                // In this stub only locale folders are tried. Android also chooses among other
                // qualifiers such as density, orientation or night mode, so a folder like
                // values-night is loaded here but never read.
                foreach (var folder in new[] { "values-" + locale?.Language + "-r" + locale?.Country, "values-" + locale?.Language, "values" })
                {
                    if (_values.TryGetValue(folder, out var map) && map.TryGetValue(key, out var value)) return value;
                }
                return null;
            }
        }

        private static void LoadValues()
        {
            _values = new Dictionary<string, Dictionary<string, object>>();
            if (!Directory.Exists(Root)) return;
            foreach (var dir in Directory.GetDirectories(Root, "values*"))
            {
                var map = _values[Path.GetFileName(dir)] = new Dictionary<string, object>();
                foreach (var file in Directory.GetFiles(dir, "*.xml"))
                {
                    foreach (var e in XDocument.Load(file).Root.Elements()) Add(map, e);
                }
            }
        }

        private static void Add(Dictionary<string, object> map, XElement e)
        {
            var name = (string) e.Attribute("name");
            switch (e.Name.LocalName)
            {
                case "string-array":
                case "integer-array":
                case "array":
                    map["array/" + name] = e.Elements("item").Select(i => i.Value).ToArray();
                    break;
                case "declare-styleable":
                    foreach (var attr in e.Elements("attr")) Add(map, attr);
                    break;
                case "attr":
                    var symbols = e.Elements().ToDictionary(s => (string) s.Attribute("name"), s => (string) s.Attribute("value"));
                    if (symbols.Count > 0) map["attr/" + name] = symbols;
                    break;
                case "item":
                    map[(string) e.Attribute("type") + "/" + name] = e.Value;
                    break;
                default:
                    // In this stub the raw element text is stored. Escapes such as \n and \' stay
                    // unprocessed, @ references are not resolved and inline markup like <b> is
                    // flattened, all of which Android's compiled resources handle.
                    map[e.Name.LocalName + "/" + name] = e.Value;
                    break;
            }
        }
    }
}
