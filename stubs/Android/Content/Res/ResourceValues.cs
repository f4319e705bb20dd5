// Stand-in for Android.Content.Res.Resources' typed values, raw files and drawables, AssetManager (Assets/ of the output folder) and ColorStateList.
using System;
using System.Globalization;
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Content.Res
{
    public partial class Resources
    {
        /// <summary>A colour resource ("#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB") as an ARGB int.</summary>
        public int GetColor(int id) => Color.ParseColor((string) Value(id, "color")).ToArgb();

        public int GetColor(int id, Theme theme) => GetColor(id);

        /// <summary>A dimension resource in pixels (dp and sp at the display's density).</summary>
        public float GetDimension(int id) => ParseDimension((string) Value(id, "dimen"));

        /// <summary>A dimension text such as "12dp" in pixels.</summary>
        internal float ParseDimension(string text)
        {
            text = text.Trim();
            var unit = text.TrimStart('-', '.', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            var number = float.Parse(text.Substring(0, text.Length - unit.Length), CultureInfo.InvariantCulture);
            switch (unit)
            {
                case "dp":
                case "dip":
                    return number * DisplayMetrics.Density;
                case "sp":
                    return number * DisplayMetrics.ScaledDensity;
                case "pt":
                    return number * DisplayMetrics.DensityDpi / 72f;
                case "in":
                    return number * DisplayMetrics.DensityDpi;
                case "mm":
                    return number * DisplayMetrics.DensityDpi / 25.4f;
                default:
                    return number;
            }
        }

        /// <summary>A dimension in whole pixels (at least 1 when not zero).</summary>
        public int GetDimensionPixelSize(int id)
        {
            var px = GetDimension(id);
            var size = (int) (px + (px >= 0 ? 0.5f : -0.5f));
            return size != 0 ? size : px == 0 ? 0 : px > 0 ? 1 : -1;
        }

        /// <summary>The file of a raw resource (Resources/raw/name.*).</summary>
        public Stream OpenRawResource(int id)
        {
            var file = ResourceTable.FindFile(id) ?? throw new NotFoundException("File resource ID #0x" + id.ToString("x"));
            return File.OpenRead(file);
        }

        /// <summary>A drawable: a colour resource as a ColorDrawable, an image file as its bitmap, else a blank placeholder.</summary>
        public Drawable GetDrawable(int id) => GetDrawable(id, null);

        public Drawable GetDrawable(int id, Theme theme)
        {
            var (type, name) = ResourceTable.GetName(id);
            if (type == "color") return new ColorDrawable(new Color(GetColor(id)));
            var file = ResourceTable.FindFile(id);
            var bitmap = file != null && !file.EndsWith(".xml") ? BitmapFactory.DecodeFile(file) : null;
            return bitmap != null ? new BitmapDrawable(this, bitmap) : (Drawable) new ColorDrawable(Color.Transparent);
        }

        public AssetManager Assets => AssetManager.App;
    }

    /// <summary>The app's assets: files under Assets/ in the output folder.</summary>
    public sealed partial class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager App = new AssetManager();

        private AssetManager()
        {
        }

        /// <summary>Opens an asset such as "shaders/x.glsl"; Java.IO.FileNotFoundException if missing.</summary>
        public Stream Open(string fileName)
        {
            var path = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }

    /// <summary>Colours for view states; here one colour for all.</summary>
    public partial class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(int color) => DefaultColor = color;

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(color.ToArgb());
    }
}
