// Stand-in for Android.Views.ViewGroup: a view holding child views with their layout params.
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

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        /// <summary>Adds a child at an index (-1: at the end) with its layout params.</summary>
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
            child.LayoutParameters = @params;
            child.Parent = this;
            _children.Insert(index < 0 ? _children.Count : index, child);
        }

        /// <summary>Layout params for a child added without any.</summary>
        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>Whether this group takes a touch away from its children.</summary>
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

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
    }
}
