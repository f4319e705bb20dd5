/*
 * Shows report entries in a RecyclerView, each with a title, a text and an image, and turns
 * gestures into events: a tap raises ItemClicked, a sideways swipe ItemSwiped, and a long-press
 * drag up or down ItemMoved. TouchCallback, given to an ItemTouchHelper, only reports gestures;
 * _items changes only when a handler calls RemoveItem, SwapItems, Add or SetItems. Row images are
 * read through each item's Owner.RunMethod and set with RunOnUiThread, guarded against holders
 * rebound in the meantime. A swipe moves only the row's Foreground, while a drag moves the whole
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using Jalbetor.Classes;
using Jalbetor.UI;
using Jalbetor.Utils;

namespace Jalbetor.Adapters
{
    public class ReportAdapter : RecyclerView.Adapter
    {
        #region Private Fields

        /// <summary>
        /// The adapter's own copy, made by ToList; every change below is paired with a Notify call.
        /// </summary>
        private List<ReportItem> _items;
        #endregion

        #region Public Events

        /// <summary>
        /// Raised with the row's layout position at the moment of the tap.
        /// </summary>
        public event Action<int> ItemClicked;

        public event Action<int> ItemSwiped;

        /// <summary>
        /// Raised with the from and to adapter positions for each step of a drag; ItemTouchHelper
        /// treats the move as done whether or not a handler reorders _items.
        /// </summary>
        public event Action<int, int> ItemMoved;
        #endregion

        #region Public Constructors

        public ReportAdapter(IEnumerable<ReportItem> items)
        {
            _items = items.ToList();
        }
        #endregion

        #region Public Methods

        public override int ItemCount => _items.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((ViewHolder)holder).Bind(_items[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ReportItemLayout, parent, false);

            // The lambda reads ItemClicked at tap time, so handlers added after the row was
            // created are still called.
            return new ViewHolder(itemView, (i) => { ItemClicked?.Invoke(i); });
        }

        public void SetItems(IEnumerable<ReportItem> items)
        {
            _items = items.ToList();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Rows show no position number, so unlike AmplitudeAdapter the rows after position need no
        /// rebind.
        /// </summary>
        public void RemoveItem(int position)
        {
            _items.RemoveAt(position);
            NotifyItemRemoved(position);
        }

        /// <summary>
        /// Swaps the two entries and animates a move. For the adjacent positions of a drag step,
        /// swap and move give the same order: [A, B, C] with SwapItems(1, 2) becomes [A, C, B], the
        /// same as moving the item at 1 to 2.
        /// </summary>
        public void SwapItems(int ind1, int ind2)
        {
            var item = _items[ind1];
            _items[ind1] = _items[ind2];
            _items[ind2] = item;
            NotifyItemMoved(ind1, ind2);
        }

        /// <summary>
        /// Changes no data; rebinds the row from the object already in _items.
        /// </summary>
        public void RefreshItem(int position)
        {
            NotifyItemChanged(position);
        }

        public void Add(ReportItem item)
        {
            _items.Add(item);
            NotifyItemInserted(_items.Count - 1);
        }

        public ReportItem GetItem(int position)
        {
            return _items[position];
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Both raise methods are protected and called from TouchCallback, a nested class.
        /// </summary>
        protected void OnSwiped(int position)
        {
            ItemSwiped?.Invoke(position);
        }

        protected void OnMoved(int from, int to)
        {
            ItemMoved?.Invoke(from, to);
        }
        #endregion

        #region Internal Classes

        /// <summary>
        /// Looks up the row's views once per inflated row and wires the click and long-click
        /// handlers there, not on each bind.
        /// </summary>
        internal class ViewHolder : RecyclerView.ViewHolder
        {
            #region Private Fields

            private readonly ViewGroup _foreground;
            private readonly TextView _title;
            private readonly TextView _text;
            private readonly ImageView _picture;
            private ReportItem _boundItem;

            #endregion

            #region Public Constructors

            public ViewHolder(View view, Action<int> clickListener) : base(view)
            {
                // The Foreground's background is set to OverlayColor once, when the holder is
                // created.
                var overlay = new Color(view.Context.GetColor(Resource.Color.OverlayColor));
                _foreground = view.FindViewById<ViewGroup>(Resource.Id.Foreground);
                _title = view.FindViewById<TextView>(Resource.Id.TitleText);
                _text = view.FindViewById<TextView>(Resource.Id.InfoText);
                _picture = view.FindViewById<ImageView>(Resource.Id.ResIcon);
                _foreground.SetBackgroundColor(overlay);

                view.Click += (a, b) =>
                {
                    // LayoutPosition is read when tapped, not when bound, so a recycled holder
                    // reports its current row.
                    clickListener?.Invoke(base.LayoutPosition);
                };

                view.LongClick += (a, b) =>
                {
                    // A long press only vibrates here; with IsLongPressDragEnabled the same press
                    // also starts the drag in ItemTouchHelper.
                    GuiHelper.Vibrate(view.Context);
                };
            }
            #endregion

            #region Public Properties

            public ViewGroup Foreground => _foreground;

            #endregion

            #region Public Methods

            public void Bind(ReportItem item)
            {
                _title.Text = item.Title;
                _text.Text = item.Text;
                // Set before the load starts, so a later Bind on this holder replaces it and the
                // pending callback finds the mismatch.
                _boundItem = item;
                
                // The row must be inflated with an Activity context, which supplies RunOnUiThread.
                var context = (Activity)_picture.Context;

                // The image is read through the owner's RunMethod, and the bitmap is then set back
                // on the UI thread. A recycled holder can get an image late, after it has been
                // bound to another item; such an image is not shown.
                item.Owner.RunMethod(() =>
                {
                    var image = item.Image;

                    context.RunOnUiThread(()=> 
                    { 
                        if (_boundItem == item)
                            _picture.SetImageBitmap(image);
                    });
                });              
            }
            #endregion
        }

        /// <summary>
        /// Every method casts holders to ReportAdapter.ViewHolder, so this callback only works on a
        /// RecyclerView whose holders this adapter created.
        /// </summary>
        public class TouchCallback : ItemTouchHelper.Callback
        {
            #region Private Fields

            private readonly ReportAdapter _adapter;
            #endregion

            #region Public Constructors

            public TouchCallback(ReportAdapter adapter)
            {
                _adapter = adapter;
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// A long press starts a drag and a sideways slide starts a swipe without the caller
            /// calling StartDrag or StartSwipe.
            /// </summary>
            public override bool IsLongPressDragEnabled => true;

            public override bool IsItemViewSwipeEnabled => true;

            #endregion

            #region Public Methods

            public override float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder)
            {
                return 0.5f;
            }

            public override float GetMoveThreshold(RecyclerView.ViewHolder viewHolder)
            {
                // A dragged row has to move half its height over a neighbour before a move is
                // reported.
                return 0.5f;
            }

            public override int GetMovementFlags(RecyclerView p0, RecyclerView.ViewHolder p1)
            {
                // Drag up or down; swipe right when AppSettings.Layout is LeftHanded and left
                // otherwise, read on each call.
                return MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down, Jalbetor.Utils.AppSettings.Layout == ConfigLayout.LeftHanded ? ItemTouchHelper.Right : ItemTouchHelper.Left);
            }

            public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
            {
                // Dragging the row at 2 past the one at 3 raises ItemMoved(2, 3); SwapItems(2, 3)
                // applies exactly that step to _items.
                _adapter.OnMoved(viewHolder.AdapterPosition, target.AdapterPosition);

                // Returning true tells ItemTouchHelper the move happened, even if no handler
                // reordered the list.
                return true;
            }

            public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
            {
                _adapter.OnSwiped(viewHolder.AdapterPosition);
            }

            public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
            {
                // ItemTouchHelper passes null when the gesture ends, leaving no view to mark.
                if (viewHolder == null)
                    return;

                View view;

                // A swipe marks the Foreground and a drag the whole row, matching what OnChildDraw
                // moves.
                if (actionState == ItemTouchHelper.ActionStateSwipe)
                    view = ((ViewHolder)viewHolder).Foreground;
                else
                    view = viewHolder.ItemView;

                DefaultUIUtil.OnSelected(view);
            }

            public override void OnChildDraw(Android.Graphics.Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
                View view;

                // The swipe offset goes on the Foreground and the drag offset on the whole row, so
                // a dragged row carries its background with it.
                if (actionState == ItemTouchHelper.ActionStateSwipe)
                    view = ((ViewHolder)viewHolder).Foreground;
                else
                    view = viewHolder.ItemView;

                DefaultUIUtil.OnDraw(c, recyclerView, view, dX, dY, actionState, isCurrentlyActive);
            }

            public override void OnChildDrawOver(Android.Graphics.Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
                View view;

                if (actionState == ItemTouchHelper.ActionStateSwipe)
                    view = ((ViewHolder)viewHolder).Foreground;
                else
                    view = viewHolder.ItemView;

                DefaultUIUtil.OnDrawOver(c, recyclerView, view, dX, dY, actionState, isCurrentlyActive);
            }

            /// <summary>
            /// Both the foreground and the whole row are reset; a swipe moves the foreground and a drag the row.
            /// </summary>
            public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
                var view = ((ViewHolder)viewHolder).Foreground;
                DefaultUIUtil.ClearView(view);
                DefaultUIUtil.ClearView(viewHolder.ItemView);
            }
            #endregion
        }
        #endregion
    }
}
