// Stand-in for the parts of Android.Views.View and ViewGroup that the app's views use: visibility, tags, padding, events, measuring; nothing is drawn.
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    /// <summary>Visibility of a view.</summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    /// <summary>Placement of content in its space.</summary>
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 0x01,
        Left = 0x03,
        Right = 0x05,
        CenterVertical = 0x10,
        Top = 0x30,
        Bottom = 0x50,
        Center = 0x11,
        Start = 0x00800003,
        End = 0x00800005
    }

    /// <summary>Modes of a measure spec.</summary>
    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = unchecked((int) 0x80000000)
    }

    /// <summary>How text is aligned in its view.</summary>
    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4
    }

    public partial class View
    {
        private ViewStates _visibility = ViewStates.Visible;

        /// <summary>Whether the view is shown, hidden or left out.</summary>
        public virtual ViewStates Visibility
        {
            get => _visibility;
            set => _visibility = value;
        }

        /// <summary>Whether the view and all its parents are visible.</summary>
        public bool IsShown => Visibility == ViewStates.Visible && (!(Parent is View parent) || parent.IsShown);

        /// <summary>Any object the code keeps with the view.</summary>
        public Java.Lang.Object Tag { get; set; }

        public float Alpha { get; set; } = 1f;

        public bool Focusable { get; set; }

        public virtual bool Selected { get; set; }

        public bool HasFocus { get; private set; }

        /// <summary>The background (a ColorDrawable for a colour); nothing is painted.</summary>
        public Drawable Background { get; set; }

        /// <summary>The background resource id, 0 if none.</summary>
        public int BackgroundResource { get; private set; }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => BackgroundResource = resid;

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public int MinimumHeight { get; private set; }

        public int MinimumWidth { get; private set; }

        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;

        public void SetMinimumWidth(int minWidth) => MinimumWidth = minWidth;

        /// <summary>The view's position on the screen, from the laid-out positions of it and its parents.</summary>
        public void GetLocationOnScreen(int[] location)
        {
            int x = 0, y = 0;
            for (var view = this; view != null; view = view.Parent as View)
            {
                x += view._left;
                y += view._top;
            }
            location[0] = x;
            location[1] = y;
        }

        /// <summary>Left, top, right and bottom in the parent, as laid out.</summary>
        public int Left => _left;

        public int Top => _top;

        public int Right => _right;

        public int Bottom => _bottom;

        /// <summary>Queues an action on the main thread.</summary>
        public bool Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        public bool PostDelayed(Action action, long delayMillis) => new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);

        /// <summary>Asks for a new layout; sizes come from the layout params.</summary>
        public void RequestLayout()
        {
        }

        /// <summary>The size found by Measure: the spec's size when exact, else the view's width and height.</summary>
        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            MeasuredWidth = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Exactly ? MeasureSpec.GetSize(widthMeasureSpec) : Width;
            MeasuredHeight = MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Exactly ? MeasureSpec.GetSize(heightMeasureSpec) : Height;
        }

        /// <summary>Takes the focus; raises FocusChange.</summary>
        public bool RequestFocus()
        {
            if (!HasFocus)
            {
                HasFocus = true;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            }
            return true;
        }

        public void ClearFocus()
        {
            if (!HasFocus) return;
            HasFocus = false;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>Raised by PerformLongClick.</summary>
        public event EventHandler<LongClickEventArgs> LongClick;

        public bool PerformLongClick()
        {
            var handler = LongClick;
            if (handler == null) return false;
            var args = new LongClickEventArgs(true);
            handler(this, args);
            return args.Handled;
        }

        /// <summary>Raised by DispatchTouchEvent before OnTouchEvent; a handled touch stops there.</summary>
        public event EventHandler<TouchEventArgs> Touch;

        private IOnTouchListener _touchListener;

        public void SetOnTouchListener(IOnTouchListener l) => _touchListener = l;

        /// <summary>Gives a touch to the touch listener, the Touch handlers, then OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && _touchListener != null && _touchListener.OnTouch(this, e)) return true;
            var handler = Touch;
            if (handler != null)
            {
                var args = new TouchEventArgs(true, e);
                handler(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>Raised when the view's bounds change in Layout.</summary>
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        internal void RaiseLayoutChange(int oldLeft, int oldTop, int oldRight, int oldBottom) =>
            LayoutChange?.Invoke(this, new LayoutChangeEventArgs(_left, _top, _right, _bottom, oldLeft, oldTop, oldRight, oldBottom));

        /// <summary>The view with this id cast to T, or null.</summary>
        public T FindViewById<T>(int id) where T : View => (T) FindViewById(id);

        /// <summary>Inflates a layout resource, adding it to root when given.</summary>
        public static View Inflate(Android.Content.Context context, int resource, ViewGroup root) =>
            LayoutInflater.From(context).Inflate(resource, root);

        /// <summary>Handles touches given to a view.</summary>
        public partial interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public partial class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) => HasFocus = hasFocus;

            public bool HasFocus { get; }
        }

        public partial class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) => Handled = handled;

            public bool Handled { get; set; }
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public partial class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
                OldLeft = oldLeft;
                OldTop = oldTop;
                OldRight = oldRight;
                OldBottom = oldBottom;
            }

            public int Left { get; }
            public int Top { get; }
            public int Right { get; }
            public int Bottom { get; }
            public int OldLeft { get; }
            public int OldTop { get; }
            public int OldRight { get; }
            public int OldBottom { get; }
        }

        /// <summary>Packs a size and a mode into one int.</summary>
        public static partial class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int) mode;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode) (measureSpec & unchecked((int) 0xC0000000));

            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }
    }

    public abstract partial class ViewGroup
    {
        /// <summary>Removes a child.</summary>
        public virtual void RemoveView(View view)
        {
            if (!_children.Remove(view)) return;
            view.Parent = null;
        }

        public void RemoveViewAt(int index) => RemoveView(GetChildAt(index));

        /// <summary>Removes all children.</summary>
        public virtual void RemoveAllViews()
        {
            foreach (var child in _children) child.Parent = null;
            _children.Clear();
        }

        /// <summary>The index of a child, -1 if it is not one.</summary>
        public int IndexOfChild(View child) => _children.IndexOf(child);

        /// <summary>Layout params with margins.</summary>
        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable of one colour.</summary>
    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) => Color = color;

        public Color Color { get; set; }

        public override int Opacity => Color.A == 255 ? (int) Format.Opaque : (int) Format.Translucent;

        public override void Draw(Canvas canvas)
        {
        }

        public override void SetAlpha(int alpha) => Color = new Color(Color.R, Color.G, Color.B, alpha);

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }
}

namespace Android.Views
{
    public partial interface IViewParent
    {
        /// <summary>Asks the parents not to take the current touch away.</summary>
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public partial class View
    {
        /// <summary>Called when the view's size changed.</summary>
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        /// <summary>Called when the view was placed.</summary>
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }
    }

    public abstract partial class ViewGroup
    {
        /// <summary>Whether a child asked not to have its touch taken away.</summary>
        public bool DisallowIntercept { get; private set; }

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            DisallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        /// <summary>The system's resources (here the app's).</summary>
        public static Resources System => App;
    }
}
