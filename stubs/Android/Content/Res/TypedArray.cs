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

        internal TypedArray(string[] names, string[] values)
        {
            _names = names;
            _values = values;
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
