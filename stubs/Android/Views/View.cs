// Stand-in for Android.Views.View: a node of the view tree with id, visibility, size, tags, click/long-click/touch handling, drawable state and saved state; Draw paints the background colour, OnDraw and the children.
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    /// <summary>What holds a view: its parent group.</summary>
    public partial interface IViewParent
    {
    }

    /// <summary>Whether a view shows and takes room.</summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    /// <summary>How text is aligned in a view.</summary>
    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6
    }

    /// <summary>A view of the screen.</summary>
    public partial class View : Java.Lang.Object
    {
        /// <summary>A touch held this long (ms) before Up is a long click.</summary>
        private const long LongPressTimeout = 500;

        private int _left, _top, _right, _bottom;
        private bool _laidOut, _hasLayout;
        private ViewGroup.LayoutParams _layoutParams;
        private bool _pressed;
        private bool _longClickable;
        private ViewStates _visibility;
        private IOnTouchListener _touchListener;
        private System.Collections.Generic.Dictionary<int, Java.Lang.Object> _keyedTags;

        public View(Context context) => Context = context;

        public View(Context context, IAttributeSet attrs) : this(context) => AttributeValues.ApplyView(this, attrs);

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The context the view was made with.</summary>
        public Context Context { get; }

        /// <summary>The resources of the view's context.</summary>
        public Resources Resources => Context.Resources;

        /// <summary>The view's id (-1 when none).</summary>
        public virtual int Id { get; set; } = -1;

        /// <summary>An object kept with the view.</summary>
        public Java.Lang.Object Tag { get; set; }

        /// <summary>An object kept with the view under a key.</summary>
        public Java.Lang.Object GetTag(int key) => _keyedTags != null && _keyedTags.TryGetValue(key, out var tag) ? tag : null;

        public void SetTag(int key, Java.Lang.Object tag) => (_keyedTags ?? (_keyedTags = new System.Collections.Generic.Dictionary<int, Java.Lang.Object>()))[key] = tag;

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

        /// <summary>Whether the view shows (Visible), is hidden (Invisible) or hidden and takes no room (Gone).</summary>
        public virtual ViewStates Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility == value) return;
                _visibility = value;
                RequestLayout();
            }
        }

        /// <summary>Whether this view and all its parents are visible.</summary>
        public bool IsShown
        {
            get
            {
                for (var view = this; view != null; view = view.Parent as View)
                {
                    if (view.Visibility != ViewStates.Visible) return false;
                }
                return true;
            }
        }

        /// <summary>Sideways shift from the laid-out place (px).</summary>
        public float TranslationX { get; set; }

        /// <summary>Vertical shift from the laid-out place (px).</summary>
        public float TranslationY { get; set; }

        /// <summary>Opacity, 0 to 1.</summary>
        public float Alpha { get; set; } = 1f;

        /// <summary>Whether the view is selected (marquee text runs).</summary>
        public virtual bool Selected { get; set; }

        /// <summary>Whether the view is activated.</summary>
        public virtual bool Activated { get; set; }

        /// <summary>How the parent sizes this view.</summary>
        public virtual ViewGroup.LayoutParams LayoutParameters
        {
            get => _layoutParams;
            set
            {
                _layoutParams = value;
                RequestLayout();
            }
        }

        /// <summary>Width in pixels: as laid out, else the fixed size, the parent's (or window's) less padding and margins for match_parent, 0 for wrap_content.</summary>
        public int Width => _laidOut ? _right - _left : Size(LayoutParameters?.Width, true);

        /// <summary>Height in pixels, as Width.</summary>
        public int Height => _laidOut ? _bottom - _top : Size(LayoutParameters?.Height, false);

        private int Size(int? size, bool width)
        {
            if (Parent is ViewGroup group && group.ChildSize(this, width) is int given) return given;
            if (size >= 0) return size.Value;
            if (size != ViewGroup.LayoutParams.MatchParent) return width ? MinimumWidth : MinimumHeight;
            if (!(Parent is View parent)) return width ? AppHost.WindowWidth : AppHost.WindowHeight;
            var m = LayoutParameters as ViewGroup.MarginLayoutParams;
            var room = width
                ? parent.Width - parent.PaddingLeft - parent.PaddingRight - (m == null ? 0 : m.LeftMargin + m.RightMargin)
                : parent.Height - parent.PaddingTop - parent.PaddingBottom - (m == null ? 0 : m.TopMargin + m.BottomMargin);
            return Math.Max(0, room);
        }

        /// <summary>The smallest height the view takes.</summary>
        public int MinimumHeight { get; private set; }

        /// <summary>The smallest width the view takes.</summary>
        public int MinimumWidth { get; private set; }

        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;

        public void SetMinimumWidth(int minWidth) => MinimumWidth = minWidth;

        /// <summary>The left edge in the parent: as laid out, else where the parent places it.</summary>
        public int Left => _laidOut ? _left : (Parent as ViewGroup)?.ChildOffset(this, true) ?? 0;

        public int Top => _laidOut ? _top : (Parent as ViewGroup)?.ChildOffset(this, false) ?? 0;

        public int Right => _laidOut ? _right : Left + Width;

        public int Bottom => _laidOut ? _bottom : Top + Height;

        /// <summary>Raised when Layout moves or resizes the view.</summary>
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        /// <summary>Places the view (relative to its parent).</summary>
        public void Layout(int l, int t, int r, int b)
        {
            var old = (_left, _top, _right, _bottom, _hasLayout);
            _left = l;
            _top = t;
            _right = r;
            _bottom = b;
            _laidOut = _hasLayout = true;
            if (old != (l, t, r, b, true))
            {
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs(l, t, r, b, old._left, old._top, old._right, old._bottom));
            }
        }

        /// <summary>Asks for a layout pass of the window this view is in (queued on the main thread); views in no window are not laid out.</summary>
        public virtual void RequestLayout()
        {
            var root = RootView;
            if (!root.IsWindowRoot || root._layoutQueued) return;
            root._layoutQueued = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                root._layoutQueued = false;
                root.ClearLayout();
                root.Place();
            });
        }

        /// <summary>Whether this view is the root of a window (its decor view).</summary>
        internal bool IsWindowRoot { get; set; }

        private bool _layoutQueued;

        /// <summary>Forgets the laid-out bounds of this view and its subtree, so that sizes and places follow the layout params again.</summary>
        private void ClearLayout()
        {
            _laidOut = false;
            if (this is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++) group.GetChildAt(i).ClearLayout();
            }
        }

        /// <summary>Lays out this view where its parent places it with its size, then its visible children.</summary>
        private void Place()
        {
            int l = Left, t = Top, w = Width, h = Height;
            Layout(l, t, l + w, t + h);
            if (this is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    var child = group.GetChildAt(i);
                    if (child.Visibility != ViewStates.Gone) child.Place();
                }
            }
        }

        /// <summary>The width found by the last Measure.</summary>
        public int MeasuredWidth { get; private set; }

        /// <summary>The height found by the last Measure.</summary>
        public int MeasuredHeight { get; private set; }

        /// <summary>Measures the view: an exact spec gives its size, an at-most spec caps the view's own size, unspecified takes it.</summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            MeasuredWidth = Resolve(widthMeasureSpec, Width);
            MeasuredHeight = Resolve(heightMeasureSpec, Height);
        }

        private static int Resolve(int spec, int size)
        {
            switch (MeasureSpec.GetMode(spec))
            {
                case MeasureSpecMode.Exactly: return MeasureSpec.GetSize(spec);
                case MeasureSpecMode.AtMost: return Math.Min(size, MeasureSpec.GetSize(spec));
                default: return size;
            }
        }

        /// <summary>Writes the view's position on the screen (the sum of the laid-out offsets up the tree) into location[0], [1].</summary>
        public void GetLocationOnScreen(int[] location)
        {
            int x = 0, y = 0;
            for (var view = this; view != null; view = view.Parent as View)
            {
                x += view.Left;
                y += view.Top;
            }
            location[0] = x;
            location[1] = y;
        }

        public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);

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

        /// <summary>The background (a placeholder drawable or a colour).</summary>
        public Drawable Background { get; set; }

        /// <summary>The background colour last set, if any.</summary>
        internal Color? BackgroundColor { get; private set; }

        public virtual void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            Background = null;
        }

        public void SetBackgroundResource(int resid)
        {
            BackgroundResource = resid;
            BackgroundColor = null;
        }

        /// <summary>The background resource last set (0 if none).</summary>
        internal int BackgroundResource { get; private set; }

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        /// <summary>The animation running on the view, or null.</summary>
        public Animation Animation { get; set; }

        /// <summary>Starts an animation; nothing moves on screen.</summary>
        public void StartAnimation(Animation animation) => Animation = animation;

        public void ClearAnimation() => Animation = null;

        /// <summary>Whether a touch that ends on the view clicks it.</summary>
        public bool Clickable { get; set; }

        /// <summary>Whether a held touch long-clicks the view.</summary>
        public bool LongClickable
        {
            get => _longClickable;
            set => _longClickable = value;
        }

        /// <summary>Whether the view takes input.</summary>
        public virtual bool Enabled { get; set; } = true;

        /// <summary>Whether the view can take the focus.</summary>
        public bool Focusable { get; set; }

        /// <summary>Whether the view can take the focus in touch mode.</summary>
        public bool FocusableInTouchMode { get; set; }

        /// <summary>Whether the view has the focus.</summary>
        public bool IsFocused { get; private set; }

        /// <summary>Raised when the view gains or loses the focus.</summary>
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>Gives the view the focus; the focused view of the tree loses it.</summary>
        public bool RequestFocus()
        {
            if (IsFocused) return true;
            if (!Focusable || Visibility != ViewStates.Visible || !Enabled) return false;
            RootView.FindFocus()?.ClearFocus();
            IsFocused = true;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (!IsFocused) return;
            IsFocused = false;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        /// <summary>Whether this view or one below it has the focus.</summary>
        public bool HasFocus => FindFocus() != null;

        /// <summary>The focused view in this subtree, or null.</summary>
        public virtual View FindFocus() => IsFocused ? this : null;

        private EventHandler _click;
        private EventHandler<LongClickEventArgs> _longClick;

        /// <summary>Raised by PerformClick; a handler makes the view clickable.</summary>
        public event EventHandler Click
        {
            add
            {
                Clickable = true;
                _click += value;
            }
            remove => _click -= value;
        }

        /// <summary>Raised by PerformLongClick; a handler makes the view long-clickable.</summary>
        public event EventHandler<LongClickEventArgs> LongClick
        {
            add
            {
                LongClickable = true;
                _longClick += value;
            }
            remove => _longClick -= value;
        }

        /// <summary>Raised by DispatchTouchEvent before the view's own handling.</summary>
        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>Raises Click; true if a handler was there.</summary>
        public virtual bool PerformClick()
        {
            var handler = _click;
            handler?.Invoke(this, EventArgs.Empty);
            return handler != null;
        }

        /// <summary>Raises Click directly.</summary>
        public bool CallOnClick() => PerformClick();

        /// <summary>Raises LongClick; true if a handler took it.</summary>
        public virtual bool PerformLongClick()
        {
            var handler = _longClick;
            if (handler == null) return false;
            var args = new LongClickEventArgs(true);
            handler(this, args);
            return args.Handled;
        }

        public void SetOnTouchListener(IOnTouchListener l) => _touchListener = l;

        /// <summary>Hands a touch to the touch listener and Touch handlers, then to OnTouchEvent if they did not take it.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && _touchListener != null && _touchListener.OnTouch(this, e)) return true;
            var handler = Touch;
            if (Enabled && handler != null)
            {
                var args = new TouchEventArgs(true, e);
                handler(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>
        /// A clickable, enabled view is pressed on Down and clicked on Up (long-clicked when held LongPressTimeout; a view focusable in
        /// touch mode takes the focus instead when it has not got it); returns whether it took the touch.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable && !LongClickable) return false;
            if (!Enabled) return true;
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    SetPressed(true);
                    break;
                case MotionEventActions.Up:
                    var wasPressed = _pressed;
                    SetPressed(false);
                    if (!wasPressed) break;
                    if (FocusableInTouchMode && !IsFocused && RequestFocus()) break;
                    if (LongClickable && e.EventTime - e.DownTime >= LongPressTimeout && PerformLongClick()) break;
                    if (Clickable) PerformClick();
                    break;
                case MotionEventActions.Cancel:
                    SetPressed(false);
                    break;
            }
            return true;
        }

        /// <summary>Whether the view is pressed.</summary>
        public bool Pressed
        {
            get => _pressed;
            set => SetPressed(value);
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

        public void PostInvalidate()
        {
        }

        /// <summary>Queues an action on the main thread.</summary>
        public bool Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        /// <summary>Queues an action on the main thread after a delay in ms.</summary>
        public bool PostDelayed(Action action, long delayMillis) => new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);

        /// <summary>Draws the view on a canvas: its background colour (set, or a ColorDrawable), its own drawing, then its children.</summary>
        public virtual void Draw(Canvas canvas)
        {
            if (BackgroundColor is Color color) canvas.DrawRect(0, 0, Width, Height, new Paint { Color = color });
            else if (Background is ColorDrawable drawable)
            {
                drawable.Bounds = new Rect(0, 0, Width, Height);
                drawable.Draw(canvas);
            }
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        /// <summary>Draws the children; a plain view has none.</summary>
        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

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

        /// <summary>FindViewById cast to the type asked for.</summary>
        public T FindViewById<T>(int id) where T : View => (T) FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        /// <summary>Inflates a layout resource; with a root, the views are added to it and the root is returned.</summary>
        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        /// <summary>Arguments of LongClick.</summary>
        public partial class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) => Handled = handled;

            /// <summary>Whether the handler took the long click (true unless it says otherwise).</summary>
            public bool Handled { get; set; }
        }

        /// <summary>Arguments of Touch.</summary>
        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            /// <summary>Whether the handler took the touch (true unless it says otherwise).</summary>
            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        /// <summary>Arguments of FocusChange.</summary>
        public partial class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) => HasFocus = hasFocus;

            public bool HasFocus { get; }
        }

        /// <summary>Arguments of LayoutChange: the new and old bounds.</summary>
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

        /// <summary>Takes touches of a view before the view does.</summary>
        public partial interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        /// <summary>Packs a size and a mode into a measure spec.</summary>
        public static partial class MeasureSpec
        {
            private const int ModeMask = 3 << 30;

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int) mode & ModeMask);

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode) (measureSpec & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
        }
    }

    /// <summary>Modes of a measure spec.</summary>
    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1 << 30,
        AtMost = unchecked((int) (2u << 30))
    }
}
