/*
 * Keeps a swipeable list of Amplitude2D readings in step with
 * MainApplication.MeasureManager.Amplitudes and shows the average X, Y and value below it. Adding,
 * swipe-removing and clearing each change the shared collection first and then the adapter.
 * Readings are matched between the two by index, so both must keep the same order. Clearing also
 * happens whenever the mode or B-scan changes. A refresh goes through the thread pool and back to
 * the UI thread, where the adapter is reloaded from the shared collection and the averages are
 * recomputed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using CoreLibrary;
using CoreLibrary.Utils;
using Jalbetor.Adapters;
using Jalbetor.Classes;
using Jalbetor.UI;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;
using AppSettings = CoreLibrary.AppSettings;
using MathHelper = Jalbetor.Utils.MathHelper;

namespace Jalbetor.UI.Sidebars
{
    public class AmplitudeSidebar : ASidebar
    {
        #region Components

        private SwipeRefreshLayout _listRefreshLayout;
        private AmplitudeAdapter _listAdapter;

        private RecyclerView _list;

        private TextView _xAverageText;
        private TextView _yAverageText;
        private TextView _aAverageText;

        private SingleIconButton _clearBtn;

        #endregion

        #region Constructors

        public AmplitudeSidebar(Context context) : base(context)
        {
            InitLayout();
            InitParams();
        }

        #endregion

        #region Initialization

        private void InitLayout()
        {
            View.Inflate(Context, Resource.Layout.sidebar_amplitude, this);

            _listRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.refreshLayout);
            _list = FindViewById<RecyclerView>(Resource.Id.list);

            // The adapter is seeded with the shared amplitude collection, so the rows start out
            // matching what the measure manager already holds.
            _listAdapter = new AmplitudeAdapter(MainApplication.MeasureManager.Amplitudes);

            _xAverageText = FindViewById<TextView>(Resource.Id.aListXText);
            _yAverageText = FindViewById<TextView>(Resource.Id.aListYText);
            _aAverageText = FindViewById<TextView>(Resource.Id.aListAText);

            _clearBtn = FindViewById<SingleIconButton>(Resource.Id.clearBtn);
        }

        private void InitParams()
        {
            DividerItemDecoration dividerItemDecoration = new DividerItemDecoration(Context, DividerItemDecoration.Vertical);

            dividerItemDecoration.SetDrawable(Context.GetDrawable(Resource.Drawable.sidebar_list_divider));
            _list.SetLayoutManager(new LinearLayoutManager(Context));
            _list.AddItemDecoration(dividerItemDecoration);
            _list.SetAdapter(_listAdapter);

            // Swipe gestures go through the adapter's SwipeCallback; the ItemSwiped subscription
            // below turns a swipe into removal by position.
            new ItemTouchHelper(new AmplitudeAdapter.SwipeCallback(_listAdapter)).AttachToRecyclerView(_list);

            _listAdapter.ItemSwiped += ListOnItemSwipe;

            _listRefreshLayout.Refresh += ListRefreshLayoutOnRefresh;
            _clearBtn.Click += ClearBtnOnClick;
        }

        #endregion
        
        #region Events

        /// <summary>
        /// Readings taken under one mode are not kept after switching to another; the list and the
        /// averages are reset.
        /// </summary>
        public override void OnModeChanged(ModeOption mode)
        {
            ClearItems();
        }

        public override void OnBscanChanged()
        {
            ClearItems();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The spinner is switched on here and switched off by PerformListLoading once the adapter
        /// has been reloaded on the UI thread.
        /// </summary>
        public void RefreshList()
        {
            _listRefreshLayout.Refreshing = true;
            ThreadPool.QueueUserWorkItem(PerformListLoading, this);
        }

        /// <summary>
        /// The shared collection is updated on the calling thread and the views through
        /// RunOnUiThread, so a caller off the UI thread can use this. After the first reading
        /// ItemCount is 1, so the list scrolls to row 0, the newest reading.
        /// </summary>
        public void OnAddItem(Amplitude2D amplitude)
        {
            MainApplication.MeasureManager.Amplitudes.Add(amplitude);

            Activity.RunOnUiThread(() =>
            {
                _listAdapter.Add(amplitude);
                _list.SmoothScrollToPosition(_listAdapter.ItemCount - 1);
                UpdateAverageText();
            });
        }

        /// <summary>
        /// The same index is removed from the shared collection and from the adapter, which works
        /// only while both hold the readings in the same order.
        /// </summary>
        protected void OnRemoveItem(int index)
        {
            MainApplication.MeasureManager.Amplitudes.RemoveAt(index);
            _listAdapter.RemoveItem(index);
            UpdateAverageText();
        }

        /// <summary>
        /// The adapter gets a new empty list rather than the shared one, and the averages fall back
        /// to "-".
        /// </summary>
        private void ClearItems()
        {
            MainApplication.MeasureManager.Amplitudes.Clear();
            _listAdapter.SetItems(new List<Amplitude2D>());
            UpdateAverageText();
        }

        /// <summary>
        /// Although queued on the thread pool, all of the work is posted back to the UI thread,
        /// because it touches views.
        /// </summary>
        private void PerformListLoading(object state)
        {
            Activity.RunOnUiThread(() =>
            {
                _listAdapter.SetItems(MainApplication.MeasureManager.Amplitudes);
                UpdateAverageText();
                _listRefreshLayout.Refreshing = false;
            });
        }

        /// <summary>
        /// The averages come from MeasureManager.GetAverageAmplitude. X and Y are formatted in the
        /// unit from AppSettings, and the value is formatted with zero decimal places. An empty
        /// collection shows "-" in all three fields and never asks for an average.
        /// </summary>
        private void UpdateAverageText()
        {
            MeasureManager mm = MainApplication.MeasureManager;

            if (mm.Amplitudes.Count > 0)
            {
                MeasureUnit unit = AppSettings.Unit;
                Amplitude2D amplitude = mm.GetAverageAmplitude();

                _xAverageText.Text = MathHelper.FormatMeasureValueAuto(amplitude.X, unit);
                _yAverageText.Text = MathHelper.FormatMeasureValueAuto(amplitude.Y, unit);
                _aAverageText.Text = CoreLibrary.Utils.MathHelper.FormatNumber(amplitude.Value, 0);
            }
            else
            {
                _xAverageText.Text = "-";
                _yAverageText.Text = "-";
                _aAverageText.Text = "-";
            }
        }

        #endregion

        #region Listeners

        private void ListRefreshLayoutOnRefresh(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(PerformListLoading, this);
        }

        private void ListOnItemSwipe(int position)
        {
            OnRemoveItem(position);
        }

        private void ClearBtnOnClick(object sender, EventArgs e)
        {
            ClearItems();
        }

        #endregion
    }
}
