// Stand-in for Android.Content.Res.TypedArray: attribute values of a view, read by styleable index.
using System.Collections.Generic;
using System.Globalization;

namespace Android.Content.Res
{
    /// <summary>Attribute values by styleable index.</summary>
    public partial class TypedArray : Java.Lang.Object
    {
        private readonly string[] _names;
        private readonly string[] _values;
        private readonly string[] _raw;
        private readonly Resources _resources;

        internal TypedArray(string[] names, string[] values, string[] raw, Resources resources)
        {
            _names = names;
            _values = values;
            _raw = raw;
            _resources = resources;
        }

        public string GetString(int index) => _values[index];

        public string GetText(int index) => _values[index];

        /// <summary>The strings of the array resource the attribute names ("@array/x"), or null.</summary>
        public string[] GetTextArray(int index)
        {
            var id = GetResourceId(index, 0);
            return id == 0 ? null : _resources.GetStringArray(id);
        }

        /// <summary>The id of the resource the attribute names ("@type/name"), else defValue.</summary>
        public int GetResourceId(int index, int defValue)
        {
            var raw = _raw[index];
            if (raw == null || !raw.StartsWith("@") || !raw.Contains("/")) return defValue;
            var key = raw.Substring(1).Replace("+", "");
            var slash = key.IndexOf('/');
            var id = ResourceTable.GetId(key.Substring(0, slash), key.Substring(slash + 1));
            return id != 0 ? id : defValue;
        }

        /// <summary>A colour ("#..." or a colour resource), else defValue.</summary>
        public Android.Graphics.Color GetColor(int index, int defValue) =>
            _values[index] == null ? new Android.Graphics.Color(defValue) : Android.Graphics.Color.ParseColor(_values[index]);

        /// <summary>A dimension ("12dp", "4px", a dimension resource) in whole pixels, else defValue.</summary>
        public int GetDimensionPixelSize(int index, int defValue)
        {
            var id = GetResourceId(index, 0);
            if (id != 0) return _resources.GetDimensionPixelSize(id);
            return _values[index] == null ? defValue : (int) System.Math.Round(_resources.ParseDimension(_values[index]));
        }

        /// <summary>Whether the attribute at this index was given.</summary>
        public bool HasValue(int index) => _values[index] != null;

        public bool GetBoolean(int index, bool defValue) => _values[index] == null ? defValue : _values[index] == "true";

        public float GetFloat(int index, float defValue) =>
            _values[index] == null ? defValue : float.Parse(_values[index], CultureInfo.InvariantCulture);

        /// <summary>An integer, a hex number, or the value of an enum or flag names declared in attrs ("a|b").</summary>
        public int GetInt(int index, int defValue)
        {
            var text = _values[index];
            if (text == null) return defValue;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)) return value;
            if (text.StartsWith("0x")) return int.Parse(text.Substring(2), NumberStyles.HexNumber);
            var symbols = (Dictionary<string, string>) ResourceTable.GetValue("attr/" + _names[index], null);
            var result = 0;
            foreach (var part in text.Split('|'))
            {
                var symbol = symbols[part.Trim()];
                result |= symbol.StartsWith("0x") ? int.Parse(symbol.Substring(2), NumberStyles.HexNumber) : int.Parse(symbol, CultureInfo.InvariantCulture);
            }
            return result;
        }

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        /// <summary>Gives the array back; nothing else to do here.</summary>
        public void Recycle()
        {
        }
    }
}
