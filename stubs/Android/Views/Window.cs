// Stand-in for Android.Views.Window: flags, features and the decor view (the screen-sized root of an activity's views).
using Android.Content;
using Android.Widget;

namespace Android.Views
{
    /// <summary>Window flags.</summary>
    [System.Flags]
    public enum WindowManagerFlags
    {
        NotFocusable = 0x8,
        KeepScreenOn = 0x80,
        Fullscreen = 0x400
    }

    /// <summary>Window features.</summary>
    public enum WindowFeatures
    {
        NoTitle = 1
    }

    /// <summary>An activity's window.</summary>
    public partial class Window : Java.Lang.Object
    {
        private ViewGroup _decorView;

        public Window(Context context) => Context = context;

        /// <summary>The context of the window.</summary>
        public Context Context { get; }

        /// <summary>The window's flags.</summary>
        public WindowManagerFlags Flags { get; private set; }

        /// <summary>The root view, as large as the window.</summary>
        public View DecorView => Decor;

        private ViewGroup Decor => _decorView ?? (_decorView = new FrameLayout(Context)
        {
            IsWindowRoot = true,
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
        });

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        /// <summary>Sets the flags under the mask.</summary>
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        /// <summary>Asks for a window feature; true when taken.</summary>
        public bool RequestFeature(WindowFeatures featureId) => true;

        /// <summary>Replaces the content with the inflated layout (filling the window).</summary>
        public void SetContentView(int layoutResID)
        {
            Decor.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, Decor, true);
        }

        /// <summary>Replaces the content with a view (filling the window).</summary>
        public void SetContentView(View view)
        {
            Decor.RemoveAllViews();
            Decor.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        /// <summary>A view of the window by id.</summary>
        public View FindViewById(int id) => Decor.FindViewById(id);
    }
}
