// Stand-in for the Calligraphy font library: keeps the default font path and font attribute; fonts are not drawn here.
using Android.Content;

namespace Calligraphy
{
    /// <summary>The app-wide font settings.</summary>
    public sealed class CalligraphyConfig
    {
        private static CalligraphyConfig _instance;

        private CalligraphyConfig(Builder builder)
        {
            FontPath = builder.FontPath;
            AttrId = builder.AttrId;
        }

        /// <summary>The default font, under the assets folder.</summary>
        public string FontPath { get; }

        /// <summary>The attribute that names a view's own font.</summary>
        public int AttrId { get; }

        /// <summary>Sets the app-wide settings.</summary>
        public static void InitDefault(CalligraphyConfig calligraphyConfig) => _instance = calligraphyConfig;

        /// <summary>The app-wide settings (empty ones until InitDefault).</summary>
        public static CalligraphyConfig Get() => _instance ?? (_instance = new Builder().Build());

        /// <summary>Builds settings.</summary>
        public sealed class Builder
        {
            internal string FontPath;
            internal int AttrId;

            public Builder SetDefaultFontPath(string defaultFontAssetPath)
            {
                FontPath = defaultFontAssetPath;
                return this;
            }

            public Builder SetFontAttrId(int fontAssetAttrId)
            {
                AttrId = fontAssetAttrId;
                return this;
            }

            public CalligraphyConfig Build() => new CalligraphyConfig(this);
        }
    }

    /// <summary>A context whose views get the configured font.</summary>
    public sealed class CalligraphyContextWrapper : ContextWrapper
    {
        private CalligraphyContextWrapper(Context @base) : base(@base)
        {
        }

        /// <summary>Wraps a context.</summary>
        public static ContextWrapper Wrap(Context @base) => new CalligraphyContextWrapper(@base);
    }
}
