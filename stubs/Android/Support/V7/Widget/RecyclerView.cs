// Stand-in for Android.Support.V7.Widget.RecyclerView: a list whose adapter's view holders are its children, bound and kept in item order.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    /// <summary>A list of item views made by an adapter.</summary>
    public partial class RecyclerView : ViewGroup
    {
        /// <summary>The view holders in item order.</summary>
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private Adapter _adapter;

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected RecyclerView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Places the item views.</summary>
        public LayoutManager GetLayoutManager() => _layoutManager;

        private LayoutManager _layoutManager;

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager = layout;
            RequestLayout();
        }

        public Adapter GetAdapter() => _adapter;

        /// <summary>Sets the adapter: its items are made and bound at once.</summary>
        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter != null) _adapter.Recycler = null;
            foreach (var holder in _holders) RemoveView(holder.ItemView);
            _holders.Clear();
            _adapter = adapter;
            if (_adapter == null) return;
            _adapter.Recycler = this;
            ItemsChanged();
        }

        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);

        public void RemoveItemDecoration(ItemDecoration decor) => _decorations.Remove(decor);

        /// <summary>The number of item decorations.</summary>
        public int ItemDecorationCount => _decorations.Count;

        /// <summary>The position scrolled to last.</summary>
        internal int ScrollPosition { get; private set; }

        /// <summary>Scrolls to an item; every item is a child here, so only the position is kept.</summary>
        public virtual void SmoothScrollToPosition(int position) => ScrollPosition = position;

        public virtual void ScrollToPosition(int position) => ScrollPosition = position;

        /// <summary>The holder of an item view, or null.</summary>
        public ViewHolder GetChildViewHolder(Android.Views.View child) => _holders.Find(h => h.ItemView == child);

        /// <summary>The holder at an adapter position, or null.</summary>
        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < _holders.Count ? _holders[position] : null;

        /// <summary>The item view under a point, or null.</summary>
        public Android.Views.View FindChildViewUnder(float x, float y)
        {
            for (var i = ChildCount - 1; i >= 0; i--)
            {
                var child = GetChildAt(i);
                if (x >= child.Left && x < child.Right && y >= child.Top && y < child.Bottom) return child;
            }
            return null;
        }

        /// <summary>Makes or drops holders so there is one per item, then binds them all.</summary>
        internal void ItemsChanged()
        {
            var count = _adapter.ItemCount;
            while (_holders.Count > count) RemoveHolder(_holders.Count - 1);
            for (var i = 0; i < count; i++)
            {
                if (i < _holders.Count && _holders[i].ItemViewType != _adapter.GetItemViewType(i)) RemoveHolder(i);
                if (i >= _holders.Count || _holders[i].ItemViewType != _adapter.GetItemViewType(i)) AddHolder(i, false);
                Bind(i);
            }
        }

        internal void ItemRangeChanged(int start, int count)
        {
            for (var i = start; i < start + count && i < _holders.Count; i++) Bind(i);
        }

        internal void ItemRangeInserted(int start, int count)
        {
            for (var i = start; i < start + count; i++) AddHolder(i, true);
            Renumber();
        }

        internal void ItemRangeRemoved(int start, int count)
        {
            for (var i = start + count - 1; i >= start; i--) RemoveHolder(i);
            Renumber();
        }

        internal void ItemMoved(int from, int to)
        {
            var holder = _holders[from];
            _holders.RemoveAt(from);
            _holders.Insert(to, holder);
            RemoveView(holder.ItemView);
            AddView(holder.ItemView, to, holder.ItemView.LayoutParameters);
            Renumber();
        }

        private void AddHolder(int position, bool bind)
        {
            var viewType = _adapter.GetItemViewType(position);
            var holder = _adapter.OnCreateViewHolder(this, viewType);
            holder.ItemViewType = viewType;
            _holders.Insert(position, holder);
            AddView(holder.ItemView, position, holder.ItemView.LayoutParameters ?? GenerateDefaultLayoutParams());
            if (bind) Bind(position);
        }

        private void RemoveHolder(int position)
        {
            var holder = _holders[position];
            _holders.RemoveAt(position);
            holder.AdapterPosition = holder.LayoutPosition = NoPosition;
            RemoveView(holder.ItemView);
        }

        private void Bind(int position)
        {
            var holder = _holders[position];
            holder.AdapterPosition = holder.LayoutPosition = position;
            _adapter.OnBindViewHolder(holder, position);
        }

        private void Renumber()
        {
            for (var i = 0; i < _holders.Count; i++) _holders[i].AdapterPosition = _holders[i].LayoutPosition = i;
        }

        /// <summary>Item views are stacked one after another: down, or across for a horizontal linear layout manager.</summary>
        internal override int ChildOffset(Android.Views.View child, bool left)
        {
            var across = (_layoutManager as LinearLayoutManager)?.Orientation == LinearLayoutManager.Horizontal;
            return base.ChildOffset(child, left) + (left == across ? StackOffset(child, left) : 0);
        }

        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams(width, height);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        /// <summary>Touches go first to the attached item touch helper.</summary>
        public override bool DispatchTouchEvent(MotionEvent e) =>
            TouchHelper != null && TouchHelper.OnTouch(this, e) || base.DispatchTouchEvent(e);

        /// <summary>Hands a touch to the item views, past the item touch helper.</summary>
        internal bool DispatchToItems(MotionEvent e) => base.DispatchTouchEvent(e);

        /// <summary>The item touch helper attached to this list.</summary>
        internal Helper.ItemTouchHelper TouchHelper { get; set; }

        /// <summary>A position that is no longer in the adapter.</summary>
        public const int NoPosition = -1;

        /// <summary>Makes and binds the item views.</summary>
        public abstract partial class Adapter : Java.Lang.Object
        {
            internal RecyclerView Recycler { get; set; }

            /// <summary>The number of items.</summary>
            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => NoPosition;

            public void NotifyDataSetChanged() => Recycler?.ItemsChanged();

            public void NotifyItemChanged(int position) => Recycler?.ItemRangeChanged(position, 1);

            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Recycler?.ItemRangeChanged(positionStart, itemCount);

            public void NotifyItemInserted(int position) => Recycler?.ItemRangeInserted(position, 1);

            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Recycler?.ItemRangeInserted(positionStart, itemCount);

            public void NotifyItemRemoved(int position) => Recycler?.ItemRangeRemoved(position, 1);

            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Recycler?.ItemRangeRemoved(positionStart, itemCount);

            public void NotifyItemMoved(int fromPosition, int toPosition) => Recycler?.ItemMoved(fromPosition, toPosition);
        }

        /// <summary>An item view and its place in the list.</summary>
        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(Android.Views.View itemView) =>
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");

            public Android.Views.View ItemView { get; }

            /// <summary>The item's position in the adapter (NoPosition once removed).</summary>
            public int AdapterPosition { get; internal set; } = NoPosition;

            /// <summary>The item's position in the list.</summary>
            public int LayoutPosition { get; internal set; } = NoPosition;

            public int ItemViewType { get; internal set; }
        }

        /// <summary>Places the item views.</summary>
        public abstract partial class LayoutManager : Java.Lang.Object
        {
        }

        /// <summary>Draws extras (such as dividers) with the items; nothing is drawn here.</summary>
        public abstract partial class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
            {
            }

            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        /// <summary>The list's state passed to decorations.</summary>
        public partial class State : Java.Lang.Object
        {
        }

        /// <summary>Layout params of an item view.</summary>
        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }
        }
    }

    /// <summary>Lays the items out in a column (or a row).</summary>
    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }
    }

    /// <summary>A divider between the items of a linear list; nothing is drawn here.</summary>
    public partial class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public DividerItemDecoration(Context context, int orientation) => Orientation = orientation;

        public int Orientation { get; set; }

        /// <summary>The divider's drawable.</summary>
        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        public void SetDrawable(Android.Graphics.Drawables.Drawable drawable) =>
            Drawable = drawable ?? throw new Java.Lang.IllegalArgumentException("Drawable cannot be null.");
    }
}
