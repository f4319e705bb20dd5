// Stand-in for Java.Util.Locale: a language and country, and the process's default locale.
using System.Globalization;

namespace Java.Util
{
    /// <summary>A language and country.</summary>
    public sealed partial class Locale : Java.Lang.Object
    {
        private static Locale _default;

        public Locale(string language) : this(language, "")
        {
        }

        public Locale(string language, string country)
        {
            Language = (language ?? "").ToLowerInvariant();
            Country = (country ?? "").ToUpperInvariant();
        }

        /// <summary>The lower-case language code, e.g. "en".</summary>
        public string Language { get; }

        /// <summary>The upper-case country code, e.g. "US", or empty.</summary>
        public string Country { get; }

        /// <summary>The default locale; at first the machine's culture ("en"/"US" when it has none).</summary>
        public static Locale Default
        {
            get
            {
                if (_default == null)
                {
                    var culture = CultureInfo.CurrentCulture;
                    var region = culture.Name.Contains("-") ? culture.Name.Substring(culture.Name.IndexOf('-') + 1) : "";
                    _default = culture.TwoLetterISOLanguageName == "iv" ? new Locale("en", "US") : new Locale(culture.TwoLetterISOLanguageName, region);
                }
                return _default;
            }
            set => _default = value;
        }

        public override string ToString() => Country.Length > 0 ? Language + "_" + Country : Language;

        public override bool Equals(object obj) => obj is Locale other && other.ToString() == ToString();

        public override int GetHashCode() => ToString().GetHashCode();
    }
}
