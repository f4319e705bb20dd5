// Stand-in for Android.Widget.PopupWindow: a content view shown next to an anchor; showing state, place and dismissal only.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    /// <summary>A floating view shown over the window.</summary>
    public partial class PopupWindow : Java.Lang.Object
    {
        /// <summary>The popups showing, last shown last.</summary>
        private static readonly System.Collections.Generic.List<PopupWindow> Showing = new System.Collections.Generic.List<PopupWindow>();

        public PopupWindow(Context context)
        {
        }

        public PopupWindow()
        {
        }

        public PopupWindow(View contentView, int width, int height) : this(contentView, width, height, false)
        {
        }

        public PopupWindow(View contentView, int width, int height, bool focusable)
        {
            ContentView = contentView;
            Width = width;
            Height = height;
            Focusable = focusable;
        }

        /// <summary>Raised when the popup is dismissed.</summary>
        public event EventHandler DismissEvent;

        /// <summary>The view shown.</summary>
        public View ContentView { get; set; }

        public int Width { get; set; } = ViewGroup.LayoutParams.WrapContent;

        public int Height { get; set; } = ViewGroup.LayoutParams.WrapContent;

        public bool Focusable { get; set; }

        public bool OutsideTouchable { get; set; }

        public bool Touchable { get; set; } = true;

        public bool AttachedInDecor { get; set; } = true;

        public Drawable Background { get; private set; }

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        /// <summary>Whether it is showing.</summary>
        public bool IsShowing { get; private set; }

        /// <summary>The view it was shown next to, and the offsets given.</summary>
        internal View Anchor { get; private set; }

        internal int OffsetX { get; private set; }

        internal int OffsetY { get; private set; }

        public void ShowAsDropDown(View anchor) => ShowAsDropDown(anchor, 0, 0);

        public void ShowAsDropDown(View anchor, int xoff, int yoff) => ShowAsDropDown(anchor, xoff, yoff, GravityFlags.Top | GravityFlags.Start);

        /// <summary>Shows the popup below the anchor, moved by the offsets.</summary>
        public void ShowAsDropDown(View anchor, int xoff, int yoff, GravityFlags gravity)
        {
            if (IsShowing || ContentView == null) return;
            Anchor = anchor;
            OffsetX = xoff;
            OffsetY = yoff;
            IsShowing = true;
            lock (Showing) Showing.Add(this);
        }

        /// <summary>Shows the popup at a place of the window.</summary>
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => ShowAsDropDown(parent, x, y, gravity);

        /// <summary>Hides the popup and raises DismissEvent.</summary>
        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            lock (Showing) Showing.Remove(this);
            Anchor = null;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
