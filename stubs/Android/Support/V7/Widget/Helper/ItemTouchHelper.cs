// Stand-in for Android.Support.V7.Widget.Helper.ItemTouchHelper: swiping an item of a RecyclerView sideways, or dragging it after a long press, through the callback's flags, threshold and calls.
using Android.Graphics;
using Android.Views;

namespace Android.Support.V7.Widget.Helper
{
    /// <summary>Lets the user swipe (or drag) the items of a list.</summary>
    public partial class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1, Down = 2, Left = 4, Right = 8, Start = 16, End = 32;
        public const int ActionStateIdle = 0, ActionStateSwipe = 1, ActionStateDrag = 2;

        /// <summary>Movement (px) before a touch becomes a swipe or drag, and how long (ms) a touch is held before it drags.</summary>
        private const float TouchSlop = 16f;
        /// <summary>
        /// Android takes the touch slop and long-press timeout from ViewConfiguration rather than
        /// fixed values.
        /// </summary>
        private const long LongPressTimeout = 500;

        private readonly Callback _callback;
        private RecyclerView _recycler;
        private RecyclerView.ViewHolder _touched, _selected;
        private float _downX, _downY, _dx, _lastY;
        private int _actionState;

        public ItemTouchHelper(Callback callback) => _callback = callback;

        /// <summary>Starts taking the list's touches (null detaches).</summary>
        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            if (_recycler == recyclerView) return;
            if (_recycler != null)
            {
                _recycler.TouchHelper = null;
                _recycler.RemoveItemDecoration(this);
            }
            _recycler = recyclerView;
            if (_recycler == null) return;
            _recycler.AddItemDecoration(this);
            _recycler.TouchHelper = this;
        }

        /// <summary>Follows a touch on the list; true while it swipes or drags an item.</summary>
        internal bool OnTouch(RecyclerView list, MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    var child = list.FindChildViewUnder(e.GetX(), e.GetY());
                    _touched = child == null ? null : list.GetChildViewHolder(child);
                    _downX = e.GetX();
                    _downY = e.GetY();
                    _dx = 0;
                    return false;
                case MotionEventActions.Move:
                    if (_touched == null) return false;
                    var dx = e.GetX() - _downX;
                    var dy = e.GetY() - _downY;
                    if (_selected == null)
                    {
                        // Android starts a drag when the long press fires, even without movement;
                        // here a later move of at least 16 px vertically is also needed.
                        if (e.EventTime - e.DownTime >= LongPressTimeout && _callback.IsLongPressDragEnabled
                            && DragFlags(list, _touched) != 0 && System.Math.Abs(dy) >= TouchSlop)
                        {
                            Select(list, _touched, ActionStateDrag, e);
                        }
                        else
                        {
                            if (System.Math.Abs(dx) < TouchSlop || System.Math.Abs(dx) < System.Math.Abs(dy) || !_callback.IsItemViewSwipeEnabled) return false;
                            // Start and End are not resolved to Left or Right as in Android: swipe
                            // flags Start | End are 48, and 48 & 4 and 48 & 8 are 0, so no swipe
                            // starts.
                            if ((SwipeFlags(list, _touched) & (dx < 0 ? Left : Right)) == 0) return false;
                            Select(list, _touched, ActionStateSwipe, e);
                        }
                    }
                    if (_actionState == ActionStateDrag)
                    {
                        var under = list.FindChildViewUnder(e.GetX(), e.GetY());
                        var target = under == null ? null : list.GetChildViewHolder(under);
                        var direction = e.GetY() < _lastY ? Up : Down;
                        // Android also tests sideways moves, applies GetMoveThreshold and calls
                        // onMoved after OnMove returns true; here OnMove's result is ignored.
                        if (target != null && target != _selected && (DragFlags(list, _selected) & direction) != 0) _callback.OnMove(list, _selected, target);
                        _lastY = e.GetY();
                        // Android passes the horizontal offset too while dragging; here dX is
                        // always 0.
                        _callback.OnChildDraw(new Canvas(), list, _selected, 0, dy, ActionStateDrag, true);
                        return true;
                    }
                    _dx = dx;
                    _callback.OnChildDraw(new Canvas(), list, _selected, _dx, 0, ActionStateSwipe, true);
                    return true;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    _touched = null;
                    if (_selected == null) return false;
                    var holder = _selected;
                    _selected = null;
                    var swiped = _actionState == ActionStateSwipe && e.ActionMasked == MotionEventActions.Up
                        && System.Math.Abs(_dx) >= _callback.GetSwipeThreshold(holder) * list.Width
                        && (SwipeFlags(list, holder) & (_dx < 0 ? Left : Right)) != 0;
                    _actionState = ActionStateIdle;
                    _callback.OnSelectedChanged(null, ActionStateIdle);
                    _callback.ClearView(list, holder);
                    // Android animates the item away or back first and also accepts a fast fling;
                    // here OnSwiped follows at once, judged on distance alone.
                    if (swiped) _callback.OnSwiped(holder, _dx < 0 ? Left : Right);
                    return true;
            }
            return false;
        }

        /// <summary>Starts swiping or dragging an item; the item views lose the touch.</summary>
        private void Select(RecyclerView list, RecyclerView.ViewHolder holder, int actionState, MotionEvent e)
        {
            _selected = holder;
            _actionState = actionState;
            _lastY = e.GetY();
            _callback.OnSelectedChanged(_selected, actionState);
            list.DispatchToItems(e.WithAction(MotionEventActions.Cancel));
        }

        private int DragFlags(RecyclerView list, RecyclerView.ViewHolder holder) => (_callback.GetMovementFlags(list, holder) >> 16) & 0xff;

        private int SwipeFlags(RecyclerView list, RecyclerView.ViewHolder holder) => (_callback.GetMovementFlags(list, holder) >> 8) & 0xff;

        /// <summary>What the list's items may do, and what happens when they do.</summary>
        public abstract partial class Callback : Java.Lang.Object
        {
            /// <summary>Moves and restores the item view as the swipe goes.</summary>
            public static IItemTouchUIUtil DefaultUIUtil { get; } = new TranslationUIUtil();

            /// <summary>Packs the drag and swipe directions (for the idle, swipe and drag states).</summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) =>
                (swipeFlags | dragFlags) << 0 | swipeFlags << 8 | dragFlags << 16;

            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            /// <summary>Whether holding an item starts dragging it.</summary>
            public virtual bool IsLongPressDragEnabled => true;

            /// <summary>Whether touching an item sideways swipes it.</summary>
            public virtual bool IsItemViewSwipeEnabled => true;

            /// <summary>The part of the list's width an item must move to count as swiped.</summary>
            public virtual float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder) => 0.5f;

            public virtual float GetMoveThreshold(RecyclerView.ViewHolder viewHolder) => 0.5f;

            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
            {
                if (viewHolder != null) DefaultUIUtil.OnSelected(viewHolder.ItemView);
            }

            public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) =>
                DefaultUIUtil.OnDraw(c, recyclerView, viewHolder.ItemView, dX, dY, actionState, isCurrentlyActive);

            public virtual void OnChildDrawOver(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) =>
                DefaultUIUtil.OnDrawOver(c, recyclerView, viewHolder.ItemView, dX, dY, actionState, isCurrentlyActive);

            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => DefaultUIUtil.ClearView(viewHolder.ItemView);
        }

        /// <summary>Moves item views for the swipe.</summary>
        private sealed class TranslationUIUtil : Java.Lang.Object, IItemTouchUIUtil
        {
            public void OnSelected(View view)
            {
            }

            public void OnDraw(Canvas c, RecyclerView recyclerView, View view, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
                // Android's default also raises the active item's elevation while it moves; this
                // one only translates.
                view.TranslationX = dX;
                view.TranslationY = dY;
            }

            public void OnDrawOver(Canvas c, RecyclerView recyclerView, View view, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
            }

            public void ClearView(View view)
            {
                view.TranslationX = 0;
                view.TranslationY = 0;
            }
        }
    }

    /// <summary>Moves item views for a swipe or drag.</summary>
    public partial interface IItemTouchUIUtil
    {
        void OnSelected(View view);

        void OnDraw(Canvas c, RecyclerView recyclerView, View view, float dX, float dY, int actionState, bool isCurrentlyActive);

        void OnDrawOver(Canvas c, RecyclerView recyclerView, View view, float dX, float dY, int actionState, bool isCurrentlyActive);

        void ClearView(View view);
    }
}
