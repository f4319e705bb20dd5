// Stand-in for Android.Util.DisplayMetrics: a 1920x1200 window at density 2.
namespace Android.Util
{
    /// <summary>Size and density of the window.</summary>
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density = Android.App.AppHost.Density;
        public float ScaledDensity = Android.App.AppHost.Density;
        public int WidthPixels = Android.App.AppHost.WindowWidth;
        public int HeightPixels = Android.App.AppHost.WindowHeight;
        public int DensityDpi = (int) (160 * Android.App.AppHost.Density);
    }
}
