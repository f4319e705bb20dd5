// Stand-in for Android.Support.V4.View.ViewPager: a group that pages through the adapter's pages, keeping those near the current one as children.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    /// <summary>A group that pages through its children.</summary>
    public partial class ViewPager : ViewGroup
    {
        private readonly Dictionary<int, Java.Lang.Object> _pages = new Dictionary<int, Java.Lang.Object>();
        private PagerAdapter _adapter;
        private int _offscreenPageLimit = 1;


        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Raised when another page becomes the current one.</summary>
        public event EventHandler<PageSelectedEventArgs> PageSelected;

        /// <summary>The pages; setting it builds the pages near the current one.</summary>
        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.Pager = null;
                    foreach (var page in _pages) _adapter.DestroyItem(this, page.Key, page.Value);
                    _pages.Clear();
                }
                _adapter = value;
                CurrentItem = 0;
                if (_adapter == null) return;
                _adapter.Pager = this;
                Populate();
            }
        }

        /// <summary>How many pages on each side of the current one are kept.</summary>
        public int OffscreenPageLimit
        {
            get => _offscreenPageLimit;
            set
            {
                _offscreenPageLimit = Math.Max(1, value);
                Populate();
            }
        }

        /// <summary>The index of the current page.</summary>
        public int CurrentItem { get; private set; }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count <= 0) return;
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            var changed = item != CurrentItem;
            CurrentItem = item;
            Populate();
            if (changed) PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        /// <summary>Builds the pages within the offscreen limit of the current one and destroys the others.</summary>
        internal void Populate()
        {
            if (_adapter == null) return;
            var count = _adapter.Count;
            if (CurrentItem >= count) CurrentItem = Math.Max(0, count - 1);
            foreach (var page in new List<KeyValuePair<int, Java.Lang.Object>>(_pages))
            {
                var position = page.Key < count ? _adapter.GetItemPosition(page.Value) : PagerAdapter.PositionNone;
                if (position == PagerAdapter.PositionUnchanged && Math.Abs(page.Key - CurrentItem) <= _offscreenPageLimit) continue;
                _pages.Remove(page.Key);
                _adapter.DestroyItem(this, page.Key, page.Value);
            }
            for (var i = Math.Max(0, CurrentItem - _offscreenPageLimit); i < Math.Min(count, CurrentItem + _offscreenPageLimit + 1); i++)
            {
                if (!_pages.ContainsKey(i)) _pages[i] = _adapter.InstantiateItem(this, i);
            }
        }

        /// <summary>Pages sit side by side, the current one at the left edge.</summary>
        internal override int ChildOffset(Android.Views.View child, bool left)
        {
            if (!left || _adapter == null) return base.ChildOffset(child, left);
            foreach (var page in _pages)
            {
                if (_adapter.IsViewFromObject(child, page.Value)) return (page.Key - CurrentItem) * Width;
            }
            return base.ChildOffset(child, left);
        }

        /// <summary>A sideways drag past the touch slop is taken from the pages.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.ActionMasked == MotionEventActions.Down)
            {
                _downX = ev.GetX();
                _downY = ev.GetY();
                return false;
            }
            var dx = Math.Abs(ev.GetX() - _downX);
            return ev.ActionMasked == MotionEventActions.Move && dx > TouchSlop && dx > Math.Abs(ev.GetY() - _downY);
        }

        /// <summary>A drag of a third of the width to the left or right pages forward or back.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (_adapter == null || _adapter.Count == 0) return false;
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _downX = e.GetX();
                    _downY = e.GetY();
                    break;
                case MotionEventActions.Up:
                    var dx = e.GetX() - _downX;
                    if (dx <= -Width / 3f) SetCurrentItem(CurrentItem + 1, true);
                    else if (dx >= Width / 3f) SetCurrentItem(CurrentItem - 1, true);
                    break;
            }
            return true;
        }

        private const float TouchSlop = 16f;
        private float _downX, _downY;

        /// <summary>Left/right arrow keys page; true if the page changed.</summary>
        public virtual bool ExecuteKeyEvent(KeyEvent @event)
        {
            if (@event.Action != KeyEventActions.Down || _adapter == null) return false;
            var before = CurrentItem;
            if (@event.KeyCode == Keycode.DpadLeft) SetCurrentItem(CurrentItem - 1, true);
            else if (@event.KeyCode == Keycode.DpadRight) SetCurrentItem(CurrentItem + 1, true);
            return CurrentItem != before;
        }

        /// <summary>Whether there is a page to that side (negative: left).</summary>
        public override bool CanScrollHorizontally(int direction) =>
            _adapter != null && (direction < 0 ? CurrentItem > 0 : direction > 0 && CurrentItem < _adapter.Count - 1);

        /// <summary>Arguments of PageSelected.</summary>
        public partial class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) => Position = position;

            public int Position { get; }
        }
    }

    /// <summary>Gives a ViewPager its pages.</summary>
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal ViewPager Pager { get; set; }

        /// <summary>The number of pages.</summary>
        public abstract int Count { get; }

        /// <summary>Whether a page view belongs to the key object InstantiateItem gave.</summary>
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        /// <summary>Makes the page at a position and returns its key object.</summary>
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) =>
            throw new Java.Lang.RuntimeException("Required method instantiateItem was not overridden");

        /// <summary>Removes the page at a position.</summary>
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) =>
            throw new Java.Lang.RuntimeException("Required method destroyItem was not overridden");

        /// <summary>Where a page now is: PositionUnchanged (the default) or PositionNone.</summary>
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        /// <summary>Tells the pager that the pages changed.</summary>
        public void NotifyDataSetChanged() => Pager?.Populate();
    }
}
