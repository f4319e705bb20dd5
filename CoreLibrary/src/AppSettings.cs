/*
 * Holds the app's preference keys and typed static accessors over the inherited Settings store,
 * plus Init, which an activity runs at startup. On the first launch Init wipes the store, loads
 * defaults from the given preferences resource and picks an app language by matching the locale
 * against "language_country" keys from a string array. It tries language and country first, then
 * language alone. On every call it applies the orientation, the chosen locale and keep-screen-on.
 * Enum-valued preferences are stored as their integer value in string form and cast back when
 * read.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Java.Util;

namespace CoreLibrary
{
    /// <summary>
    ///     A class that contains the app-specific settings
    /// </summary>
    public class AppSettings : Settings
    {
        #region Keys

        public const string SET_RESULT_ACTIVITY_LAUNCHED = "set_result_activity_launched";
        public const string SET_PREFERENCES_INIT = "set_preferences_init";
        public const string EXTRA_MATERIAL = "extra_material";

        public const string PREF_SECTION_COMMON = "pref_section_common";
        public const string PREF_SECTION_DEVELOPER = "pref_section_developer";
        public const string PREF_MATERIAL = "pref_material";

        public const string PREF_APP_ORIENTATION = "pref_app_orientation";
        public const string PREF_APP_LANGUAGE = "pref_app_language";
        public const string PREF_MEASURE_UNIT = "pref_measure_unit";

        public const string PREF_VERSION = "pref_version";
        public const string PREF_DEVELOPER_ENABLED = "pref_developer_enabled";

        public const string SET_FIRST_LAUNCH = "set_first_launch";
        public const string SET_DEVELOPER_PREFERENCES_VISIBLE = "set_developer_options_visible";
        public const string SET_MATERIALS = "set_materials";

        #endregion

        /// <summary>
        ///     This method initializes the common things which are related only to this android app.
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="preferencesResourceId"></param>
        /// <param name="handleOrientation"></param>
        /// <param name="lang"></param>
        public static void Init(Android.App.Activity activity, int preferencesResourceId,
            bool handleOrientation = true, Locale lang = null)
        {
            // Apply pre init values.
            var appLanguage = Utils.LocaleHelper.Language;
            // The flag reads true when it is absent, so this block runs on the first Init and
            // again after the store loses the flag; the flag is written false at the end of the
            // block.
            if (GetBoolean(SET_FIRST_LAUNCH, true))
            {
                // Clearing runs before the defaults load, so any value stored before this point is
                // dropped.
                Clear();
                InitDefaultValues(preferencesResourceId, false);

                // Detect default language of the device.
                var appLang = activity.Resources.GetStringArray(Resource.Array.app_language_keys);
                // An explicit lang takes priority over the device locale.
                var lng = lang ?? Locale.Default;
                var full = false;
                foreach (var item in appLang)
                {
                    // Keys are expected as language_country; str[1] is only read after the
                    // language part has matched.
                    var str = item.Split('_');
                    if (str[0] != lng.Language || str[1] != lng.Country)
                    {
                        continue;
                    }

                    appLanguage = item;
                    full = true;
                    break;
                }

                // Example: with keys en_US and de_DE and locale de_AT, the first pass finds no
                // exact match, and this pass picks de_DE on language alone. If neither pass
                // matches, appLanguage keeps the LocaleHelper's current Language.
                if (!full)
                {
                    foreach (var item in appLang)
                    {
                        if (item.Split('_')[0] != lng.Language)
                        {
                            continue;
                        }

                        appLanguage = item;
                        break;
                    }
                }

                // Write pre set flags.
                SetBoolean(SET_FIRST_LAUNCH, false);
            }

            // Handle screen orientation
            if (handleOrientation)
            {
                ApplyScreenOrientation(activity);
            }

            // Apply new language.
            Utils.LocaleHelper.SetLocale(activity, appLanguage);

            // Keep screen on
            activity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }

        public static void ApplyScreenOrientation(Android.App.Activity activity)
        {
            // A stored value that matches none of the three cases leaves RequestedOrientation
            // unchanged.
            switch (AppOrientation)
            {
                case AppOrientation.Auto:
                    activity.RequestedOrientation = ScreenOrientation.Unspecified;
                    break;

                case AppOrientation.OnlyVertically:
                    activity.RequestedOrientation = ScreenOrientation.SensorPortrait;
                    break;

                case AppOrientation.OnlyHorizontally:
                    activity.RequestedOrientation = ScreenOrientation.SensorLandscape;
                    break;
            }
        }

        /// <summary>
        ///     The currently selected material.
        /// </summary>
        public static Material Material
        {
            get => GetStringAs<Material>(PREF_MATERIAL, Const.DefaultMaterial);
            set => SetString(PREF_MATERIAL, value);
        }

        public static MeasureUnit Unit
        {
            // A missing value reads as 1. The cast does not validate, so an unknown stored integer
            // becomes an unnamed enum value.
            get => (MeasureUnit) GetStringAsInteger(PREF_MEASURE_UNIT, 1);
            set => SetString(PREF_MEASURE_UNIT, ((int) value).ToString());
        }

        public static AppOrientation AppOrientation
        {
            // Same storage scheme as Unit; the default of 1 is used when the key is absent.
            get => (AppOrientation) GetStringAsInteger(PREF_APP_ORIENTATION, 1);
            set => SetString(PREF_APP_ORIENTATION, ((int) value).ToString());
        }

        /// <summary>
        ///     Whether the developer preferences are visible or not.
        /// </summary>
        public static bool IsDeveloperPreferencesVisible
        {
            get => GetBoolean(SET_DEVELOPER_PREFERENCES_VISIBLE, false);
            set => SetBoolean(SET_DEVELOPER_PREFERENCES_VISIBLE, value);
        }

        public static bool IsDeveloperEnabled
        {
            get => GetBoolean(PREF_DEVELOPER_ENABLED, false);
            set => SetBoolean(PREF_DEVELOPER_ENABLED, value);
        }
    }
}
