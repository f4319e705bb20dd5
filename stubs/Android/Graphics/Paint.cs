// Stand-in for Android.Graphics.Paint: how shapes and text are drawn.
namespace Android.Graphics
{
    /// <summary>Drawing settings.</summary>
    public partial class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }
    }
}
