// Stand-in for Android.Content.Res.Configuration: the locale that resources follow.
using Java.Util;

namespace Android.Content.Res
{
    /// <summary>The configuration resources are chosen for.</summary>
    public partial class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
        }

        public Configuration(Configuration o) => Locale = o?.Locale;

        /// <summary>The locale.</summary>
        public Locale Locale { get; set; } = Locale.Default;

        public void SetLocale(Locale loc) => Locale = loc;

        /// <summary>Layout direction follows the locale; nothing is laid out here.</summary>
        public void SetLayoutDirection(Locale loc)
        {
        }
    }
}
