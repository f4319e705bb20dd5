// Stand-in for Android.Graphics.PathEffect, DashPathEffect, Xfermode, PorterDuff and PorterDuffXfermode: settings kept on the paint.
namespace Android.Graphics
{
    /// <summary>Changes how paths are stroked.</summary>
    public partial class PathEffect : Java.Lang.Object
    {
    }

    /// <summary>Strokes paths with dashes.</summary>
    public partial class DashPathEffect : PathEffect
    {
        public DashPathEffect(float[] intervals, float phase)
        {
            Intervals = intervals;
            Phase = phase;
        }

        public float[] Intervals { get; }

        public float Phase { get; }
    }

    /// <summary>How drawn colours combine with those below.</summary>
    public partial class Xfermode : Java.Lang.Object
    {
    }

    public partial class PorterDuff : Java.Lang.Object
    {
        /// <summary>Blending modes.</summary>
        public sealed partial class Mode : Java.Lang.Object
        {
            public static readonly Mode Screen = new Mode();

            private Mode()
            {
            }
        }
    }

    /// <summary>Blends with a Porter-Duff mode.</summary>
    public partial class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode) => Mode = mode;

        public PorterDuff.Mode Mode { get; }
    }
}
