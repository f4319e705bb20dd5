// Stand-in for Android.Support.V7.Widget.RecyclerView with its adapter and holders, ItemTouchHelper and SwipeRefreshLayout: every item is bound into a child view; swipes and drags come from the helper's callback.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    /// <summary>A list whose rows come from an adapter; all rows are kept as children.</summary>
    public partial class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Adapter GetAdapter() => _adapter;

        private Adapter _adapter;

        public LayoutManager GetLayoutManager() => _layoutManager;

        private LayoutManager _layoutManager;

        /// <summary>The position last scrolled to.</summary>
        public int ScrollPosition { get; private set; }

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null) _adapter.Owner = null;
            _adapter = adapter;
            if (adapter != null) adapter.Owner = this;
            Rebind();
        }

        public void SetLayoutManager(LayoutManager layout) => _layoutManager = layout;

        public void AddItemDecoration(ItemDecoration decor)
        {
        }

        public void SmoothScrollToPosition(int position) => ScrollPosition = position;

        public void ScrollToPosition(int position) => ScrollPosition = position;

        /// <summary>The holder of the row at a position, or null.</summary>
        public ViewHolder FindViewHolderForAdapterPosition(int position) =>
            position >= 0 && position < holders.Count ? holders[position] : null;

        /// <summary>Creates and binds a row for every item again.</summary>
        internal void Rebind()
        {
            RemoveAllViews();
            if (_adapter == null) return;
            for (var i = 0; i < _adapter.ItemCount; i++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
                holder.Position = i;
                _adapter.OnBindViewHolder(holder, i);
                if (holder.ItemView.Parent is ViewGroup parent) parent.RemoveView(holder.ItemView);
                holder.Owner = this;
                AddView(holder.ItemView);
                holders.Add(holder);
            }
        }

        private readonly System.Collections.Generic.List<ViewHolder> holders = new System.Collections.Generic.List<ViewHolder>();

        /// <summary>The holders of the rows, in order.</summary>
        public System.Collections.Generic.IReadOnlyList<ViewHolder> Holders => holders;

        public override void RemoveAllViews()
        {
            base.RemoveAllViews();
            holders.Clear();
        }

        /// <summary>Gives the rows of a list.</summary>
        public abstract partial class Adapter : Java.Lang.Object
        {
            internal RecyclerView Owner { get; set; }

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position) => 0;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged() => Owner?.Rebind();

            public void NotifyItemChanged(int position) => Owner?.Rebind();

            public void NotifyItemInserted(int position) => Owner?.Rebind();

            public void NotifyItemRemoved(int position) => Owner?.Rebind();

            public void NotifyItemMoved(int fromPosition, int toPosition) => Owner?.Rebind();

            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Owner?.Rebind();
        }

        /// <summary>A row's view and its position.</summary>
        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) => ItemView = itemView;

            public View ItemView { get; }

            internal RecyclerView Owner { get; set; }

            internal int Position { get; set; } = -1;

            /// <summary>The row's position in the adapter, -1 once it left the list.</summary>
            public int AdapterPosition => Owner != null && Owner.holders.Contains(this) ? Position : -1;

            public int LayoutPosition => Position;
        }

        /// <summary>Arranges the rows.</summary>
        public abstract partial class LayoutManager : Java.Lang.Object
        {
        }

        /// <summary>Draws between rows; nothing is drawn.</summary>
        public abstract partial class ItemDecoration : Java.Lang.Object
        {
        }
    }

    /// <summary>Rows one under the other.</summary>
    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) => Context = context;

        public Context Context { get; }
    }

    /// <summary>A divider between rows.</summary>
    public partial class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public DividerItemDecoration(Context context, int orientation) => Orientation = orientation;

        public int Orientation { get; }

        public Drawable Drawable { get; private set; }

        public void SetDrawable(Drawable drawable) => Drawable = drawable;
    }
}

namespace Android.Support.V7.Widget.Helper
{
    /// <summary>Swipe and drag of a list's rows, as its callback allows; Swipe and Drag stand for the finger.</summary>
    public partial class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        public const int Start = 16;
        public const int End = 32;
        public const int ActionStateIdle = 0;
        public const int ActionStateSwipe = 1;
        public const int ActionStateDrag = 2;

        private readonly Callback _callback;
        private RecyclerView _recyclerView;

        public ItemTouchHelper(Callback callback) => _callback = callback;

        public void AttachToRecyclerView(RecyclerView recyclerView) => _recyclerView = recyclerView;

        /// <summary>Swipes a row in a direction, if its movement flags allow it.</summary>
        public bool Swipe(int position, int direction)
        {
            var holder = _recyclerView?.FindViewHolderForAdapterPosition(position);
            if (holder == null || (_callback.GetMovementFlags(_recyclerView, holder) >> 8 & direction) == 0) return false;
            _callback.OnSelectedChanged(holder, ActionStateSwipe);
            _callback.OnSwiped(holder, direction);
            _callback.ClearView(_recyclerView, holder);
            return true;
        }

        /// <summary>Drags a row onto another's place, if the callback allows it.</summary>
        public bool Drag(int from, int to)
        {
            var holder = _recyclerView?.FindViewHolderForAdapterPosition(from);
            var target = _recyclerView?.FindViewHolderForAdapterPosition(to);
            if (holder == null || target == null || (_callback.GetMovementFlags(_recyclerView, holder) >> 16) == 0) return false;
            _callback.OnSelectedChanged(holder, ActionStateDrag);
            var moved = _callback.OnMove(_recyclerView, holder, target);
            _callback.ClearView(_recyclerView, holder);
            return moved;
        }

        /// <summary>Decides what a row may do and hears what it did.</summary>
        public abstract partial class Callback : Java.Lang.Object
        {
            /// <summary>Moves the touched row's view; nothing is drawn here.</summary>
            public static IItemTouchUIUtil DefaultUIUtil { get; } = new ItemTouchUIUtil();

            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => dragFlags << 16 | swipeFlags << 8 | (swipeFlags | dragFlags);

            public virtual bool IsLongPressDragEnabled => true;

            public virtual bool IsItemViewSwipeEnabled => true;

            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            public virtual float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder) => 0.5f;

            public virtual float GetMoveThreshold(RecyclerView.ViewHolder viewHolder) => 0.5f;

            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
            {
            }

            public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
            }

            public virtual void OnChildDrawOver(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
            }

            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
            }
        }
    }

    /// <summary>How a touched row's view is moved.</summary>
    public partial interface IItemTouchUIUtil
    {
        void OnDraw(Canvas c, RecyclerView recyclerView, View view, float dX, float dY, int actionState, bool isCurrentlyActive);

        void OnDrawOver(Canvas c, RecyclerView recyclerView, View view, float dX, float dY, int actionState, bool isCurrentlyActive);

        void ClearView(View view);

        void OnSelected(View view);
    }

    internal sealed class ItemTouchUIUtil : Java.Lang.Object, IItemTouchUIUtil
    {
        public void OnDraw(Canvas c, RecyclerView recyclerView, View view, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
        }

        public void OnDrawOver(Canvas c, RecyclerView recyclerView, View view, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
        }

        public void ClearView(View view)
        {
        }

        public void OnSelected(View view)
        {
        }
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>A layout whose pull-down asks for a refresh (a pull is made by Pull).</summary>
    public partial class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>Whether the refresh indicator shows.</summary>
        public bool Refreshing { get; set; }

        /// <summary>Raised when the user pulls to refresh.</summary>
        public event EventHandler Refresh;

        /// <summary>A pull by the user: shows the indicator and raises Refresh.</summary>
        public void Pull()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
