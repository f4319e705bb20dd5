// Stand-in for Java.Lang.String and Java.Lang.ICharSequence: text as a host object, with Java's String.format.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Java.Lang
{
    /// <summary>A readable sequence of characters.</summary>
    public partial interface ICharSequence : IEnumerable<char>
    {
        /// <summary>The character at an index.</summary>
        char CharAt(int index);

        /// <summary>The number of characters.</summary>
        int Length();
    }

    /// <summary>Text as a host object.</summary>
    public sealed partial class String : Object, ICharSequence
    {
        private readonly string _value;

        /// <summary>Wraps a text.</summary>
        public String(string value) => _value = value ?? "";

        public char CharAt(int index) => _value[index];

        public int Length() => _value.Length;

        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>
        /// Only the '-' flag takes effect; Java's other flags ('0', ',', '+', ' ', '(', '#') are
        /// ignored, and conversions like %e or %c stay as literal text.
        /// </summary>
        private static readonly Regex FormatSpec = new Regex(@"%(\d+\$)?([-#+ 0,(]*)(\d+)?(\.\d+)?([sSdfxXn%b])");

        /// <summary>Java's String.format for %s, %d, %f, %x, %b, %n and %% (with argument index, width and precision).</summary>
        public static string Format(string format, params Object[] args)
        {
            var next = 0;
            return FormatSpec.Replace(format, m =>
            {
                var conversion = m.Groups[5].Value;
                if (conversion == "%") return "%";
                if (conversion == "n") return "\n";
                var index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value.TrimEnd('$')) - 1 : next++;
                var arg = args[index];
                var precision = m.Groups[4].Success ? int.Parse(m.Groups[4].Value.Substring(1)) : -1;
                string text;
                switch (conversion)
                {
                    case "d": text = ((long) arg).ToString(CultureInfo.InvariantCulture); break;
                    case "f": text = ((double) arg).ToString("F" + (precision < 0 ? 6 : precision), CultureInfo.InvariantCulture); break;
                    case "x": text = ((long) arg).ToString("x"); break;
                    case "X": text = ((long) arg).ToString("X"); break;
                    // Java prints true for any non-null argument that is not a Boolean; here its
                    // ToString text is used.
                    case "b": text = arg == null ? "false" : arg.ToString(); break;
                    default:
                        text = arg?.ToString() ?? "null";
                        if (precision >= 0 && text.Length > precision) text = text.Substring(0, precision);
                        if (conversion == "S") text = text.ToUpperInvariant();
                        break;
                }
                var width = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
                return m.Groups[2].Value.Contains("-") ? text.PadRight(width) : text.PadLeft(width);
            });
        }
    }
}
