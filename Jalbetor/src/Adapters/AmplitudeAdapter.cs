/*
 * Shows a list of Amplitude2D readings in a RecyclerView, one row each with a 1-based number, the
 * X and Y position formatted in the current measurement unit, and the amplitude passed through
 * MathHelper.FormatNumber. AmplitudeAdapter keeps its own list and reports every change to the
 * RecyclerView through the matching Notify call. SwipeCallback, attached through an
 * ItemTouchHelper, lets a row be swiped sideways. A swipe only raises ItemSwiped with the row's
 * position, so the item stays in _items until a handler calls RemoveItem. During the swipe only
 * the row's Foreground group is moved and then reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;
using Jalbetor.Classes;
using Jalbetor.UI.Plots;

namespace Jalbetor.Adapters
{
    public class AmplitudeAdapter : RecyclerView.Adapter
    {
        #region Private Fields

        /// <summary>
        /// The adapter's own list, built with ToList, so later changes to the sequence a caller
        /// passed in do not reach the rows; every mutation below goes through it and is paired with
        /// a Notify call.
        /// </summary>
        private List<Amplitude2D> _items;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised with the adapter position of a swiped row; the adapter removes nothing itself, so
        /// a handler that wants the row gone calls RemoveItem with the same position.
        /// </summary>
        public event Action<int> ItemSwiped;

        #endregion

        #region Public Constructors
        
        public AmplitudeAdapter(IEnumerable<Amplitude2D> items)
        {
            _items = items.ToList();
        }
        #endregion

        #region Public Properties

        public override int ItemCount => _items.Count;

        #endregion

        #region Public Methods

        /// <summary>
        /// The position is passed along with the item because the row's number is the position plus
        /// one, not a value stored in Amplitude2D.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((ViewHolder)holder).Bind(position, _items[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflating against parent with attachToRoot false keeps the item layout's params
            // while leaving it to RecyclerView to add the view.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.AmplitudeItemLayout, parent, false);

            return new ViewHolder(itemView);
        }

        /// <summary>
        /// Replaces the whole list and rebinds every row; Add, RemoveItem and RefreshItem report
        /// single changes instead.
        /// </summary>
        public void SetItems(IEnumerable<Amplitude2D> items)
        {
            _items = items.ToList();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Rows after the removed one shift up and their shown numbers change, so they are rebound
        /// too. With 5 items and position 1: the count becomes 4 and the range (1, 3) rebinds
        /// positions 1 to 3, which now show 2, 3 and 4.
        /// </summary>
        public void RemoveItem(int position)
        {
            _items.RemoveAt(position);
            NotifyItemRemoved(position);

            var count = _items.Count;

            // False only when the last row was removed (position equals the new count), leaving no
            // later rows to renumber.
            if (position <= count - 1)
                NotifyItemRangeChanged(position, count - position);
        }

        /// <summary>
        /// Changes no data: the row is rebound from the object already in _items, so an in-place
        /// change to that Amplitude2D becomes visible.
        /// </summary>
        public void RefreshItem(int position)
        {
            NotifyItemChanged(position);
        }

        public void Add(Amplitude2D item)
        {
            _items.Add(item);
            // The new item is always last, at index Count - 1 after the append.
            NotifyItemInserted(_items.Count - 1);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a position outside 0 to ItemCount - 1.
        /// </summary>
        public Amplitude2D GetItem(int position)
        {
            return _items[position];
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called by SwipeCallback, which as a nested class can reach this protected method.
        /// </summary>
        protected void OnSwiped(int position)
        {
            ItemSwiped?.Invoke(position);
        }
        #endregion

        #region Internal Classes

        /// <summary>
        /// Looks up the row's views once per inflated row; Foreground is the part SwipeCallback
        /// moves.
        /// </summary>
        internal class ViewHolder : RecyclerView.ViewHolder
        {
            #region Private Fields

            private readonly ViewGroup _foreground;
            private readonly TextView _indexText;
            private readonly TextView _xText;
            private readonly TextView _yText;
            private readonly TextView _amplitudeText;
            #endregion

            #region Public Constructors

            public ViewHolder(View view) : base(view)
            {
                _foreground = view.FindViewById<ViewGroup>(Resource.Id.Foreground);
                _indexText = view.FindViewById<TextView>(Resource.Id.IndexText);
                _xText = view.FindViewById<TextView>(Resource.Id.XText);
                _yText = view.FindViewById<TextView>(Resource.Id.YText);
                _amplitudeText = view.FindViewById<TextView>(Resource.Id.AmplitudeText);
            }
            #endregion

            #region Public Properties

            public ViewGroup Foreground => _foreground;
            #endregion

            #region Public Methods

            public void Bind(int index, Amplitude2D item)
            {
                // The unit is read on every bind, so a changed AppSettings.Unit shows in rows as
                // they are rebound.
                var unit = CoreLibrary.AppSettings.Unit;
                    _indexText.Text = (index + 1).ToString();
                    _xText.Text = Jalbetor.Utils.MathHelper.FormatMeasureValueAuto(item.X, unit);
                    _yText.Text = Jalbetor.Utils.MathHelper.FormatMeasureValueAuto(item.Y, unit);
                    _amplitudeText.Text = MathHelper.FormatNumber(item.Value, 0);                
            }
            #endregion
        }

        /// <summary>
        /// Every method casts holders to AmplitudeAdapter.ViewHolder, so this callback only works
        /// on a RecyclerView whose holders this adapter created.
        /// </summary>
        public class SwipeCallback : ItemTouchHelper.Callback
        {
            #region Private Fields

            private readonly AmplitudeAdapter _adapter;
            #endregion

            #region Public Constructors

            public SwipeCallback(AmplitudeAdapter adapter)
            {
                _adapter = adapter;
            }
            #endregion

            #region Public Methods
            public override int GetMovementFlags(RecyclerView p0, RecyclerView.ViewHolder p1)
            {
                // No drag flags and one swipe direction: right when AppSettings.Layout is
                // LeftHanded, left otherwise. The setting is read on each call, so a change
                // applies to the next touch.
                return MakeMovementFlags(0, Jalbetor.Utils.AppSettings.Layout == ConfigLayout.LeftHanded ? ItemTouchHelper.Right : ItemTouchHelper.Left);
            }

            /// <summary>
            /// Drag is disabled by the flags above; returning false keeps the order unchanged in
            /// any case.
            /// </summary>
            public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
            {
                return false;
            }

            public override float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder)
            {
                // A row counts as swiped only after moving half its width.
                return 0.5f;
            }

            public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
            {
                // Forwards the holder's adapter position, the index handlers use with GetItem and
                // RemoveItem.
                _adapter.OnSwiped(viewHolder.AdapterPosition);
            }

            public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
            {
                // ItemTouchHelper passes null when a gesture ends, leaving no view to mark.
                if (viewHolder == null)
                    return;

                var view = ((ViewHolder)viewHolder).Foreground;
                DefaultUIUtil.OnSelected(view);
            }

            public override void OnChildDraw(Android.Graphics.Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
                // The swipe offset is applied to Foreground rather than to the whole item view, so
                // only the foreground slides.
                var view = ((ViewHolder)viewHolder).Foreground;
                DefaultUIUtil.OnDraw(c, recyclerView, view, dX, dY, actionState, isCurrentlyActive);
            }

            public override void OnChildDrawOver(Android.Graphics.Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
                var view = ((ViewHolder)viewHolder).Foreground;
                DefaultUIUtil.OnDrawOver(c, recyclerView, view, dX, dY, actionState, isCurrentlyActive);
            }

            public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
                var view = ((ViewHolder)viewHolder).Foreground;
                // Resets Foreground when the swipe ends or is cancelled, so a recycled holder
                // starts unmoved.
                DefaultUIUtil.ClearView(view);
            }
            #endregion
        }
        #endregion
    }
}
