// Stand-in for Android.Graphics.Drawables.Drawable: something drawable within bounds.
using Android.Graphics;

namespace Android.Graphics.Drawables
{
    /// <summary>Something that can be drawn within bounds.</summary>
    public abstract partial class Drawable : Java.Lang.Object
    {
        /// <summary>Where the drawable is drawn.</summary>
        public Rect Bounds { get; set; } = new Rect();

        /// <summary>The tint colour (ARGB) set through DrawableCompat, or null.</summary>
        internal int? Tint { get; set; }

        /// <summary>The opacity (a Format value).</summary>
        public abstract int Opacity { get; }

        public abstract void Draw(Canvas canvas);

        /// <summary>Each drawable here keeps its own state, so it is already safe to change.</summary>
        public virtual Drawable Mutate() => this;

        public abstract void SetAlpha(int alpha);

        public abstract void SetColorFilter(ColorFilter colorFilter);
    }
}
