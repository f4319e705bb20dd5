// Stand-in for Android.Support.V7.Preferences.PreferenceManager: the default preferences and the defaults of a preference screen (Resources/xml/<name>.xml).
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Support.V7.Preferences
{
    /// <summary>Access to the default preferences.</summary>
    public partial class PreferenceManager : Java.Lang.Object
    {
        private const string KeyHasSetDefaultValues = "_has_set_default_values";

        /// <summary>The app's default preferences (&lt;package&gt;_preferences).</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            SharedPreferences.Get(context.PackageName + "_preferences");

        /// <summary>
        /// Stores the android:defaultValue of each keyed entry of a preference screen that has no value yet: booleans for check boxes and
        /// switches, strings for the rest. Done once unless readAgain.
        /// </summary>
        public static void SetDefaultValues(Context context, int resId, bool readAgain)
        {
            var defaults = SharedPreferences.Get(context.PackageName + "_preferences" + KeyHasSetDefaultValues);
            if (!readAgain && defaults.GetBoolean(KeyHasSetDefaultValues, false)) return;
            var prefs = GetDefaultSharedPreferences(context);
            var path = Path.Combine(ResourceTable.Root, "xml", ResourceTable.GetName(resId).Name + ".xml");
            var editor = prefs.Edit();
            foreach (var e in XDocument.Load(path).Descendants())
            {
                var key = e.Attributes().FirstOrDefault(a => a.Name.LocalName == "key")?.Value;
                var value = e.Attributes().FirstOrDefault(a => a.Name.LocalName == "defaultValue")?.Value;
                if (key == null || value == null || prefs.Contains(key)) continue;
                value = context.Resources.Resolve(value);
                if (e.Name.LocalName.Contains("CheckBox") || e.Name.LocalName.Contains("Switch")) editor.PutBoolean(key, value == "true");
                else editor.PutString(key, value);
            }
            editor.Apply();
            defaults.Edit().PutBoolean(KeyHasSetDefaultValues, true).Apply();
        }
    }
}
