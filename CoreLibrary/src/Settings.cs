/*
 * Wraps the application's default SharedPreferences in static getters and setters, each call
 * fetching the preferences from Application.Context. Numbers can be kept natively as floats or as
 * text, and objects as JSON text through JsonSerializer. Each setter opens its own editor and
 * commits with Apply, which updates memory at once and writes to disk in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Preferences;
using Android.Text;
using Android.Views;
using Android.Widget;

using Android.Support.V4.Content;

using CoreLibrary.Utils;


namespace CoreLibrary
{
    public class Settings
    {
        public static bool GetBoolean(string key, bool defaultValue = false)
        {
            return GetSharedPreferences().GetBoolean(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return GetSharedPreferences().GetString(key, defaultValue);
        }

        public static int GetStringAsInteger(string key, int defaultValue = 0)
        {
            return Utils.MathHelper.NumberFromString(GetSharedPreferences().GetString(key, defaultValue.ToString()), defaultValue);
        }

        public static double GetStringAsNumber(string key, double defaultValue = 0)
        {
            // The default is written with two decimals and a dot whatever the culture, e.g. 2.5
            // becomes "2.50" even where the decimal separator is a comma.
            return Utils.MathHelper.NumberFromString(GetSharedPreferences().GetString(key, defaultValue.ToString("F").Replace(",", ".")), defaultValue);
        }

        public static T GetStringAs<T>(string key, object defaultValue = null)
        {
            // The default is serialized so that a missing key and a stored value go through the
            // same parse; a null default becomes the JSON text null.
            return JsonSerializer.Deserialize<T>(GetSharedPreferences().GetString(key, JsonSerializer.Serialize(defaultValue)));
        }

        public static int GetInteger(string key, int defaultValue = 0)
        {
            return GetSharedPreferences().GetInt(key, defaultValue);
        }

        public static double GetNumber(string key, double defaultValue = 0)
        {
            // Values are stored as float, so doubles lose precision: 0.1 comes back as about
            // 0.10000000149.
            return GetSharedPreferences().GetFloat(key, (float) defaultValue);
        }

        public static void SetBoolean(string key, bool value)
        {
            var editor = GetSharedPreferences().Edit();
            editor.PutBoolean(key, value);
            editor.Apply();
        }

        public static void SetString(string key, string value)
        {
            var editor = GetSharedPreferences().Edit();
            editor.PutString(key, value);
            editor.Apply();
        }

        /// <summary>
        /// This overload is chosen only when the argument's static type is not string; a string
        /// passed as object is stored as JSON, quotes included.
        /// </summary>
        public static void SetString(string key, object value)
        {
            var editor = GetSharedPreferences().Edit();
            editor.PutString(key, JsonSerializer.Serialize(value));
            editor.Apply();
        }

        public static void SetStringFromNumber(string key, double value, int decimals = -1)
        {
            var editor = GetSharedPreferences().Edit();
            // Stored as text so GetStringAsNumber and GetStringAsInteger can read it back.
            string s = Utils.MathHelper.FormatNumber(value, decimals);
            editor.PutString(key, s);
            editor.Apply();
        }

        public static void SetInteger(string key, int value)
        {
            var editor = GetSharedPreferences().Edit();
            editor.PutInt(key, value);
            editor.Apply();
        }

        public static void SetNumber(string key, double value)
        {
            var editor = GetSharedPreferences().Edit();
            editor.PutFloat(key, (float) value);
            editor.Apply();
        }

        public static void Remove(string key)
        {
            var editor = GetSharedPreferences().Edit();
            editor.Remove(key);
            editor.Apply();
        }

        public static void Clear()
        {
            var editor = GetSharedPreferences().Edit();
            editor.Clear();
            editor.Apply();
        }

        public static bool Contains(string key)
        {
            return GetSharedPreferences().Contains(key);
        }

        public static void InitDefaultValues(int resId, bool readAgain = false)
        {
            // Negative ids are skipped, so callers can pass -1 when there is no defaults resource.
            if (resId < 0)
            {
                return;
            }

            // Android does not overwrite values already set; readAgain controls whether the
            // resource is read again after an earlier load.
            PreferenceManager.SetDefaultValues(Application.Context, resId, readAgain);
        }

        protected static Android.Content.ISharedPreferences GetSharedPreferences()
        {
            return PreferenceManager.GetDefaultSharedPreferences(Application.Context);
        }
    }
}
