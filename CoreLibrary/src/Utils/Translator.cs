/*
 * Maps a resource name to its localized string by looking up a string resource of that name in the
 * app package, and returns the input unchanged when none exists.
 */
using System.Text;

using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


namespace CoreLibrary.Utils
{
    public class Translator
    {
        public static string Translate(Context context, string value)
        {
            var identifier = context.Resources.GetIdentifier(value, "string", context.PackageName);
            // GetIdentifier returns 0 when the name is unknown.
            if (identifier <= 0)
            {
                return value;
            }

            return context.GetString(identifier);
        }

        public static string TranslateMaterial(Context context, string value)
        {
            // Material names are looked up with a prefix, e.g. Steel is looked up as
            // Material.Steel.
            int identifier = context.Resources.GetIdentifier("Material." + value, "string", context.PackageName);
            if (identifier <= 0)
            {
                return value; // variable not found
            }

            return context.GetString(identifier);
        }
    }
}
