// Stand-in for Android.Views.ViewGroup: a view holding child views with their layout params; touches go to the topmost child under the point; children are drawn in order.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    /// <summary>A view that holds other views.</summary>
    public abstract partial class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();
        private View _touchTarget;

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The number of children.</summary>
        public int ChildCount => _children.Count;

        /// <summary>The child at an index, or null.</summary>
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        /// <summary>The index of a child, or -1.</summary>
        public int IndexOfChild(View child) => _children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        /// <summary>Adds a child at an index (-1: at the end) with its layout params.</summary>
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.Parent = this;
            child.LayoutParameters = @params;
            _children.Insert(index < 0 ? _children.Count : index, child);
        }

        /// <summary>Removes a child.</summary>
        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view)) Detach(view);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = _children[index];
            _children.RemoveAt(index);
            Detach(child);
        }

        /// <summary>Removes every child.</summary>
        public virtual void RemoveAllViews()
        {
            var children = _children.ToArray();
            _children.Clear();
            foreach (var child in children) Detach(child);
        }

        private void Detach(View child)
        {
            RequestLayout();
            child.Parent = null;
            if (_touchTarget == child) _touchTarget = null;
        }

        /// <summary>Layout params for a child added without any.</summary>
        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>Layout params of this group's kind for a child read from a layout (the inflater fills them in).</summary>
        internal virtual LayoutParams CreateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        /// <summary>Where this group places a child that was not laid out (its left edge, or top edge), after its margin.</summary>
        internal virtual int ChildOffset(View child, bool left) =>
            child.LayoutParameters is MarginLayoutParams m ? (left ? m.LeftMargin : m.TopMargin) : 0;

        /// <summary>The offset of a child stacked after the visible children before it (with their margins) along one axis.</summary>
        internal int StackOffset(View child, bool left)
        {
            var offset = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var other = GetChildAt(i);
                if (other == child) break;
                if (other.Visibility == ViewStates.Gone) continue;
                var m = other.LayoutParameters as MarginLayoutParams;
                offset += (left ? other.Width : other.Height) + (m == null ? 0 : left ? m.LeftMargin + m.RightMargin : m.TopMargin + m.BottomMargin);
            }
            return offset;
        }

        /// <summary>The size this group gives a child along one axis, or null for the child's own rule.</summary>
        internal virtual int? ChildSize(View child, bool width) => null;

        /// <summary>Whether this group takes a touch away from its children.</summary>
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        /// <summary>
        /// Hands a touch to the topmost visible child under the point (Down picks it; the rest of the gesture follows it, unless this group
        /// intercepts it and the child has not asked it not to), else handles it itself.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var action = e.ActionMasked;
            if (action == MotionEventActions.Down)
            {
                _touchTarget = null;
                if (DisallowIntercept) RequestDisallowInterceptTouchEvent(false);
                if (!OnInterceptTouchEvent(e))
                {
                    for (var i = _children.Count - 1; i >= 0; i--)
                    {
                        var child = _children[i];
                        var x = e.GetX() - child.Left;
                        var y = e.GetY() - child.Top;
                        if (child.Visibility != ViewStates.Visible || x < 0 || y < 0 || x >= child.Width || y >= child.Height) continue;
                        if (child.DispatchTouchEvent(e.Offset(-child.Left, -child.Top)))
                        {
                            _touchTarget = child;
                            return true;
                        }
                    }
                }
            }
            else if (_touchTarget != null)
            {
                var target = _touchTarget;
                if (!DisallowIntercept && OnInterceptTouchEvent(e))
                {
                    _touchTarget = null;
                    target.DispatchTouchEvent(e.WithAction(MotionEventActions.Cancel));
                    return true;
                }
                if (action == MotionEventActions.Up || action == MotionEventActions.Cancel) _touchTarget = null;
                return target.DispatchTouchEvent(e.Offset(-target.Left, -target.Top));
            }
            return base.DispatchTouchEvent(e);
        }

        /// <summary>Draws each visible child in order, at its place and clipped to its size.</summary>
        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            foreach (var child in _children.ToArray())
            {
                if (child.Visibility != ViewStates.Visible) continue;
                canvas.Save();
                canvas.Translate(child.Left, child.Top);
                canvas.ClipRect(0, 0, child.Width, child.Height);
                child.Draw(canvas);
                canvas.Restore();
            }
        }

        public override View FindFocus()
        {
            if (IsFocused) return this;
            foreach (var child in _children)
            {
                var found = child.FindFocus();
                if (found != null) return found;
            }
            return null;
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>How a child is sized in its parent.</summary>
        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            /// <summary>Width in pixels, or MatchParent / WrapContent.</summary>
            public int Width { get; set; }

            /// <summary>Height in pixels, or MatchParent / WrapContent.</summary>
            public int Height { get; set; }
        }

        /// <summary>Layout params with margins.</summary>
        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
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
