/*
 * Keeps the app language in the pref_app_language setting and applies it to a Context. OnAttach
 * and ApplyLocale read the stored language and pass it to SetLocale, which writes it back, builds
 * a Locale, makes it the process default and updates resources. Callers must use the returned
 * Context, because on API 24 and later it is a new context, not the one passed in.
 */
using System;
using System.Text;

using Android.Annotation;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Java.Util;


namespace CoreLibrary.Utils
{
    public class LocaleHelper
    {
        public static string Language
        {
            get { return Settings.GetString("pref_app_language", Const.DEFAULT_LANGUAGE); }
            set { Settings.SetString("pref_app_language", value); }
        }

        public static Context OnAttach(Context context)
        {
            return ApplyLocale(context);
        }

        public static Context ApplyLocale(Context context)
        {
            return SetLocale(context, Language);
        }

        public static Context SetLocale(Context context, string language)
        {
            Language = language;
            string[] splits = language.Split('_');
            // A code such as pt_BR splits into language pt and country BR; without an underscore
            // only the language is set.
            var locale = splits.Length > 1 ? new Locale(splits[0], splits[1]) : new Locale(splits[0]);
            Locale.Default = locale;

            // https://stackoverflow.com/questions/40221324/setlocale-deprecated
            if (!BuildHelper.IsAtLeastAPI24())
            {
                return UpdateResourcesLegacy(context, locale);
            }
            else
            {
                return UpdateResources(context, locale);
            }
        }

        [TargetApi(Value = (int) BuildVersionCodes.N)]
        private static Context UpdateResources(Context context, Locale locale)
        {
            // The Configuration taken from the context's resources is changed in place before a
            // new context is made from it.
            Configuration configuration = context.Resources.Configuration;
            configuration.SetLocale(locale);
            configuration.SetLayoutDirection(locale);
            return context.CreateConfigurationContext(configuration);
        }

        private static Context UpdateResourcesLegacy(Context context, Locale locale)
        {
            Resources resources = context.Resources;
            Configuration configuration = resources.Configuration;
            configuration.Locale = locale;
            configuration.SetLayoutDirection(locale);
#pragma warning disable 618
            resources.UpdateConfiguration(configuration, resources.DisplayMetrics);
#pragma warning restore 618

            // Older releases update the existing resources, so the same context comes back.
            return context;
        }
    }
}
