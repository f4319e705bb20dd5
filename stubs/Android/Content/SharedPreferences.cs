// Stand-in for Android.Content.ISharedPreferences: a key/value file in the data folder (shared_prefs/<name>.xml), written through at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace Android.Content
{
    /// <summary>Stored key/value settings.</summary>
    public partial interface ISharedPreferences
    {
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    /// <summary>Changes to settings, stored by Apply or Commit.</summary>
    public partial interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        void Apply();
        bool Commit();
    }

    /// <summary>A settings file; one instance per name.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Opened = new Dictionary<string, SharedPreferences>();

        private readonly Dictionary<string, object> _map = new Dictionary<string, object>();

        private readonly string _path;

        private SharedPreferences(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;
            // Only the five element types in the switch are read. Android also stores string sets,
            // as "set" elements, and those are skipped here and never loaded.
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                var key = (string) e.Attribute("name");
                var value = (string) e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string": _map[key] = e.Value; break;
                    case "boolean": _map[key] = value == "true"; break;
                    case "int": _map[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "long": _map[key] = long.Parse(value, CultureInfo.InvariantCulture); break;
                    case "float": _map[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
                }
            }
        }

        /// <summary>The settings file of this name in the data folder (its path read again from ANDROID_DATA_DIR).</summary>
        public static SharedPreferences Get(string name)
        {
            var path = Path.Combine(AppHost.DataDir, "shared_prefs", name + ".xml");
            lock (Opened)
            {
                if (!Opened.TryGetValue(path, out var prefs)) Opened[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        private T Read<T>(string key, T defValue)
        {
            lock (_map) return _map.TryGetValue(key, out var v) ? (T) v : defValue;
        }

        public bool Contains(string key)
        {
            lock (_map) return _map.ContainsKey(key);
        }

        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public float GetFloat(string key, float defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public string GetString(string key, string defValue) => Read(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        private void Write(bool clear, Dictionary<string, object> changes)
        {
            lock (_map)
            {
                if (clear) _map.Clear();
                foreach (var change in changes)
                {
                    if (change.Value == null) _map.Remove(change.Key);
                    else _map[change.Key] = change.Value;
                }
                var root = new XElement("map", _map.Select(p => p.Value is string s
                    ? new XElement("string", new XAttribute("name", p.Key), s)
                    : new XElement(p.Value is bool ? "boolean" : p.Value is int ? "int" : p.Value is long ? "long" : "float",
                        new XAttribute("name", p.Key), new XAttribute("value", p.Value is bool b ? (b ? "true" : "false") : Convert.ToString(p.Value, CultureInfo.InvariantCulture)))));
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                // Written aside, then moved over the old file, so a reader never sees it half written.
                new XDocument(root).Save(_path + ".tmp");
                File.Move(_path + ".tmp", _path, true);
            }
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _prefs;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            private bool _clear;

            public Editor(SharedPreferences prefs) => _prefs = prefs;

            private ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            /// <summary>
            /// Android's apply updates memory at once and writes the file later in the background,
            /// without reporting a failed write. This stub writes the file synchronously through
            /// Commit, so the call waits for the disk and any I/O exception reaches the caller.
            /// </summary>
            public void Apply() => Commit();

            public bool Commit()
            {
                _prefs.Write(_clear, _changes);
                _changes.Clear();
                _clear = false;
                // Android's commit returns false when the write fails. This one always returns
                // true, because a failed write throws from Write instead.
                return true;
            }
        }
    }
}
