// Stand-in for Android.Views.Window: flags and the decor view (the screen-sized root of an activity's views).
using Android.Content;
using Android.Widget;

namespace Android.Views
{
    /// <summary>Window flags.</summary>
    [System.Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        NotFocusable = 0x8
    }

    /// <summary>An activity's window.</summary>
    public partial class Window : Java.Lang.Object
    {
        private View _decorView;

        public Window(Context context) => Context = context;

        /// <summary>The context of the window.</summary>
        public Context Context { get; }

        /// <summary>The window's flags.</summary>
        public WindowManagerFlags Flags { get; private set; }

        /// <summary>The root view, as large as the window.</summary>
        public View DecorView => _decorView ?? (_decorView = new FrameLayout(Context)
        {
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
        });

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

    }
}
