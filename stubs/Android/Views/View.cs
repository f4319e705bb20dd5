// Stand-in for Android.Views.View: a node of the view tree with id, size, click/touch handling, drawable state and saved state; nothing is drawn.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    /// <summary>What holds a view: its parent group.</summary>
    public partial interface IViewParent
    {
    }

    /// <summary>A view of the screen.</summary>
    public partial class View : Java.Lang.Object
    {
        private int _left, _top, _right, _bottom;
        private bool _laidOut;
        private bool _pressed;

        public View(Context context) => Context = context;

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
        }

        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The context the view was made with.</summary>
        public Context Context { get; }

        /// <summary>The view's id (-1 when none).</summary>
        public virtual int Id { get; set; } = -1;

        /// <summary>The group that holds this view, or null.</summary>
        public IViewParent Parent { get; internal set; }

        /// <summary>The top of the tree this view is in.</summary>
        public View RootView
        {
            get
            {
                var view = this;
                while (view.Parent is View parent) view = parent;
                return view;
            }
        }

        /// <summary>How the parent sizes this view.</summary>
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        /// <summary>Width in pixels: as laid out, else the fixed size, the parent's (or window's) for match_parent, 0 for wrap_content.</summary>
        public int Width => _laidOut ? _right - _left : Size(LayoutParameters?.Width, true);

        /// <summary>Height in pixels, as Width.</summary>
        public int Height => _laidOut ? _bottom - _top : Size(LayoutParameters?.Height, false);

        private int Size(int? size, bool width)
        {
            if (size >= 0) return size.Value;
            if (size != ViewGroup.LayoutParams.MatchParent) return 0;
            if (Parent is View parent) return width ? parent.Width : parent.Height;
            return width ? AppHost.WindowWidth : AppHost.WindowHeight;
        }

        /// <summary>Places the view (relative to its parent).</summary>
        public void Layout(int l, int t, int r, int b)
        {
            _left = l;
            _top = t;
            _right = r;
            _bottom = b;
            _laidOut = true;
        }

        /// <summary>Whether a touch that ends on the view clicks it.</summary>
        public bool Clickable { get; set; }

        /// <summary>Whether the view takes input.</summary>
        public virtual bool Enabled { get; set; } = true;

        /// <summary>Raised by PerformClick.</summary>
        public event EventHandler Click;

        /// <summary>Raises Click; true if a handler was there.</summary>
        public virtual bool PerformClick()
        {
            var handler = Click;
            handler?.Invoke(this, EventArgs.Empty);
            return handler != null;
        }

        /// <summary>Raises Click directly.</summary>
        public bool CallOnClick() => PerformClick();

        /// <summary>A clickable, enabled view is pressed on Down and clicked on Up; returns whether it took the touch.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable || !Enabled) return false;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    SetPressed(true);
                    break;
                case MotionEventActions.Up:
                    SetPressed(false);
                    PerformClick();
                    break;
                case MotionEventActions.Cancel:
                    SetPressed(false);
                    break;
            }
            return true;
        }

        private void SetPressed(bool pressed)
        {
            _pressed = pressed;
            RefreshDrawableState();
        }

        /// <summary>A key press; the view takes none by itself.</summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

        /// <summary>Whether the view can scroll sideways in this direction.</summary>
        public virtual bool CanScrollHorizontally(int direction) => false;

        /// <summary>Asks for a redraw; nothing is drawn here.</summary>
        public void Invalidate()
        {
        }

        /// <summary>Draws the view on a canvas.</summary>
        public virtual void Draw(Canvas canvas) => OnDraw(canvas);

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        /// <summary>The view's current drawable state (state attribute ids).</summary>
        public int[] DrawableState { get; private set; } = new int[0];

        /// <summary>The view's states (enabled, pressed) followed by extraSpace empty slots.</summary>
        protected virtual int[] OnCreateDrawableState(int extraSpace)
        {
            var states = new System.Collections.Generic.List<int>();
            if (Enabled) states.Add(Android.Resource.Attribute.StateEnabled);
            if (_pressed) states.Add(Android.Resource.Attribute.StatePressed);
            var result = new int[states.Count + extraSpace];
            states.CopyTo(result);
            return result;
        }

        internal virtual int[] CreateDrawableState(int extraSpace) => OnCreateDrawableState(extraSpace);

        /// <summary>Computes the drawable state again.</summary>
        public void RefreshDrawableState() => DrawableState = CreateDrawableState(0);

        /// <summary>Writes additionalState after the last used slot of baseState.</summary>
        public static int[] MergeDrawableStates(int[] baseState, int[] additionalState)
        {
            var i = baseState.Length - 1;
            while (i >= 0 && baseState[i] == 0) i--;
            Array.Copy(additionalState, 0, baseState, i + 1, additionalState.Length);
            return baseState;
        }

        /// <summary>The state to keep across recreation.</summary>
        protected virtual IParcelable OnSaveInstanceState() => AbsSavedState.EmptyState;

        /// <summary>Restores the kept state.</summary>
        protected virtual void OnRestoreInstanceState(IParcelable state)
        {
        }

        /// <summary>This view if it has the id, else a child with it, else null.</summary>
        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;
    }
}
