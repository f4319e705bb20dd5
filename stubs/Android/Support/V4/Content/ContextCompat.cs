// Stand-in for Android.Support.V4.Content.ContextCompat: permission checks (all permissions are granted) and resource colours and drawables.
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;

namespace Android.Support.V4.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;

        /// <summary>A colour resource as an ARGB int.</summary>
        public static int GetColor(Context context, int id) => context.GetColor(id);

        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
    }
}
