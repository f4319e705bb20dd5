/*
 * Lists the saved crack measurements found by FileHelper, loads one when a row is tapped or when
 * stepping back or forward, and saves, renames or deletes the current crack. The loaded crack and
 * its offline or realtime state live in MainApplication.CurrentCrack and the activity's
 * ConfigManager. _index tracks the selected row and is kept in range by ClampIndex, which wraps
 * around at both ends. Disk listing, saving and loading run on the thread pool, and adapter
 * changes are posted to the UI thread. Every change to the row count is reported to SidebarTabs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Text;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;
using Jalbetor.Adapters;
using Jalbetor.Classes;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;
using static CoreLibrary.Utils.Permissions;
using Alert = Jalbetor.UI.Controls.Alert;

namespace Jalbetor.UI.Sidebars
{
    public class CrackListSidebar : ASidebar
    {
        #region Components

        private SwipeRefreshLayout _listRefreshLayout;
        private CrackAdapter _listAdapter;

        private RecyclerView _list;

        private SingleIconButton _saveBtn;
        private SingleIconButton _renameBtn;
        private SingleIconButton _newBtn;

        #endregion

        /// <summary>
        /// The selected row, or -1 when the list is empty; set by taps, stepping, saves, refreshes
        /// and deletions, always through ClampIndex except on a tap.
        /// </summary>
        private int _index;

        #region Constructors

        public CrackListSidebar(Context context) : base(context)
        {
            InitLayout();
            InitParams();
        }

        #endregion

        #region Initialization

        private void InitLayout()
        {
            View.Inflate(Context, Resource.Layout.sidebar_crack_list, this);

            _listRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.refreshLayout);
            _list = FindViewById<RecyclerView>(Resource.Id.list);

            _listAdapter = new CrackAdapter(new List<CrackAdapterItem>());

            _saveBtn = FindViewById<SingleIconButton>(Resource.Id.saveBtn);
            _renameBtn = FindViewById<SingleIconButton>(Resource.Id.renameBtn);
            _newBtn = FindViewById<SingleIconButton>(Resource.Id.newBtn);
        }

        private void InitParams()
        {
            DividerItemDecoration dividerItemDecoration = new DividerItemDecoration(Context, DividerItemDecoration.Vertical);

            dividerItemDecoration.SetDrawable(Context.GetDrawable(Resource.Drawable.sidebar_list_divider));
            _list.SetLayoutManager(new LinearLayoutManager(Context));
            _list.AddItemDecoration(dividerItemDecoration);
            _list.SetAdapter(_listAdapter);

            new ItemTouchHelper(new BscanAdapter.SwipeCallback(_listAdapter)).AttachToRecyclerView(_list);

            _listAdapter.ItemClicked += ListOnItemClick;
            _listAdapter.ItemSwiped += ListOnItemSwipe;
            
            _listRefreshLayout.Refresh += ListRefreshLayoutOnRefresh;
            _saveBtn.Click += SaveBtnOnClick;
            _renameBtn.Click += RenameBtnOnClick;
            _newBtn.Click += NewBtnOnClick;
        }

        #endregion

        #region Events

        /// <summary>
        /// The list is read from disk only while it is empty, so later starts keep the rows already
        /// shown.
        /// </summary>
        public override void OnActivityStart()
        {
            if (_listAdapter.ItemCount <= 0)
            {
                RefreshList();
            }
        }

        public override void OnCrackChanged()
        {
            NotifyListChanged();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reloads the selected row; an empty list makes ClampIndex return -1 and nothing is
        /// loaded.
        /// </summary>
        public void OnLoadItem()
        {
            _index = ClampIndex(_index);

            if (_index < 0)
            {
                return;
            }

            LoadCrack(_listAdapter.GetItem(_index).Name);
        }

        /// <summary>
        /// Wraps to the end: with 3 rows and _index 0, ClampIndex(-1) returns 2 and the last crack
        /// is loaded.
        /// </summary>
        public void OnLoadPrevItem()
        {
            _index = ClampIndex(_index - 1);

            if (_index < 0)
            {
                return;
            }

            LoadCrack(_listAdapter.GetItem(_index).Name);
        }

        /// <summary>
        /// Wraps to the start: with 3 rows and _index 2, ClampIndex(3) returns 0.
        /// </summary>
        public void OnLoadNextItem()
        {
            _index = ClampIndex(_index + 1);

            if (_index < 0)
            {
                return;
            }

            LoadCrack(_listAdapter.GetItem(_index).Name);
        }

        /// <summary>
        /// Only checks the storage permission and does not ask for it, unlike the swipe-to-refresh
        /// handler.
        /// </summary>
        public void RefreshList()
        {
            if (CheckStoragePermission(Context))
            {
                _listRefreshLayout.Refreshing = true;
                ThreadPool.QueueUserWorkItem(PerformListLoading, this);
            }
        }

        /// <summary>
        /// Returns without a dialog when the current crack has no raw or measured data. Offline
        /// mode is read before the dialog opens, so the later branches use the mode as it was when
        /// saving began.
        /// </summary>
        public void DoSave()
        {
            MeasureCrack bscan = MainApplication.CurrentCrack;
            bool offline = bscan.Config.OfflineMode;

            if (bscan.RawData == null ||
                bscan.MeasureData == null)
            {
                return;
            }

            // A default crack offers an empty name field, so the user must type a new name.
            string oldName = bscan.IsDefault ? "" : bscan.Name;
            ShowDialog(oldName, text =>
            {
                MainActivity context = Activity;
                context.ShowLoading(context.GetText(Resource.String.SAVING));

                ThreadPool.QueueUserWorkItem(a =>
                {
                    bscan.Save(text);
                    // The list is updated with the name the crack carries after Save, not only
                    // with the typed text.
                    text = bscan.Name;

                    // These resets run on the pool thread, before the list is updated on the UI
                    // thread.
                    if (!offline)
                    {
                        context.ConfigManager.ResetCrackToRealtime();
                        MainApplication.Report.Reset();
                        ((ReportingSidebar)Activity.SidebarContent.GetContent(SidebarContentType.Reporting)).RefreshList();
                    }
                    
                    context.RunOnUiThread(() =>
                    {
                        // When the crack had a name that differs from the saved one, the old
                        // name's row is taken out of the list, if it is there, so that only the
                        // saved name remains.
                        if (!string.IsNullOrEmpty(oldName) && oldName != text)
                        {
                            int oldPosition = _listAdapter.GetItemPosition(oldName);

                            if (oldPosition != -1)
                            {
                                _listAdapter.RemoveItem(oldPosition);
                            }
                        }

                        // Saving over a name that is already listed only refreshes that row's
                        // time; a new name is appended as a new row.
                        int position = _listAdapter.GetItemPosition(text);

                        if (position != -1)
                        {
                            _listAdapter.GetItem(position).CreateTime = DateTime.Now;
                            _listAdapter.NotifyItemChanged(position);
                        }
                        else
                        {
                            _listAdapter.Add(new CrackAdapterItem
                            {
                                CreateTime = DateTime.Now,
                                Name = text
                            });
                        }

                        // In offline mode the saved row's position is selected if it already
                        // existed; a newly appended row leaves _index unchanged because position
                        // was looked up before Add. In realtime mode _index is only re-clamped.
                        _index = offline ? ClampIndex(position != -1 ? position : _index) : ClampIndex(_index);
                        Activity.SidebarTabs.OnCrackListCountChanged(_listAdapter.ItemCount);
                        context.HideLoading();
                    });
                });
            });
        }

        protected void NotifyListChanged()
        {
            _listAdapter.NotifyDataSetChanged();
        }

        private void DeleteCurrentBscan()
        {
            MeasureCrack bscan = MainApplication.CurrentCrack;

            if (bscan.IsDefault)
            {
                return;
            }

            int position = _listAdapter.GetItemPosition(bscan.Name);
            _listAdapter.RemoveItem(position);
            _index = ClampIndex(_index);
            Activity.ConfigManager.OnDisableOffline();
            Activity.SidebarTabs.OnCrackListCountChanged(_listAdapter.ItemCount);
        }

        /// <summary>
        /// Picking the crack that is already current does not reload it; it only calls
        /// OnDisableOffline.
        /// </summary>
        private void LoadCrack(string name)
        {
            MainActivity context = Activity;
            MeasureCrack bscan = MainApplication.CurrentCrack;
            
            if (name == bscan.Name)
            {
                context.ConfigManager.OnDisableOffline();
                return;
            }

            // Loads on the pool thread behind the loading overlay and switches to offline mode
            // only if Load reports success.
            void load()
            {
                context.ShowLoading(context.GetText(Resource.String.LOADING));
                ThreadPool.QueueUserWorkItem(a =>
                {
                    bool success = bscan.Load(name);
                    
                    context.RunOnUiThread(() =>
                    {
                        if (success)
                        {
                            context.ConfigManager.OnEnableOffline();
                        }

                        // The loading overlay is hidden here only on failure or in Array mode;
                        // otherwise it stays up until something else hides it.
                        if (!success || bscan.Config.MeasurementMode == Ogl.Compute.ConfigMeasurementMode.Array)
                        {
                            context.HideLoading();
                        }
                    });
                });
            }

            // In realtime mode the load is passed to CheckRealtimeCrack as a callback, so it runs
            // only when ConfigManager invokes it.
            if (bscan.Config.OfflineMode)
            {
                load();
            }
            else
            {
                context.ConfigManager.CheckRealtimeCrack(load);
            }
        }

        /// <summary>
        /// Runs on the pool thread. Every directory from FileHelper.ListCracks except "tmp" becomes
        /// a row stamped with its creation time. On the UI thread the current crack's row is
        /// selected if it is listed; otherwise the previous _index is re-clamped to the new length.
        /// </summary>
        private void PerformListLoading(object state)
        {
            var directories = FileHelper.ListCracks();
            var list = new List<CrackAdapterItem>();

            foreach (var item in directories)
            {
                if (item.Name == "tmp") continue;
                list.Add(new CrackAdapterItem
                {
                    CreateTime = item.CreationTime,
                    Name = item.Name 
                });
            }

            Activity.RunOnUiThread(() =>
            {
                _listAdapter.SetItems(list);
                int position = _listAdapter.GetItemPosition(MainApplication.CurrentCrack.Name);
                _index = ClampIndex(position != -1 ? position : _index);

                Activity.SidebarTabs.OnCrackListCountChanged(_listAdapter.ItemCount);
                _listRefreshLayout.Refreshing = false;
            });
        }

        /// <summary>
        /// Opens no dialog when storage permission is not granted. AutohideOnDone is off so the
        /// keyboard stays open after a rejected name. The text is trimmed, and an empty or invalid
        /// name shows a toast and keeps the keyboard open. Only a valid name hides it and reaches
        /// onSuccess.
        /// </summary>
        private void ShowDialog(string initialName, Action<string> onSuccess)
        {
            if (!CheckAndRequestStoragePermission((Activity) Context))
            {
                return;
            }

            Keyboard keyboard = new Keyboard(Context)
            {
                AutohideOnDone = false
            };
            keyboard.Done += text =>
            {
                text = text.Trim();

                if (string.IsNullOrEmpty(text))
                {
                    Toast.MakeText(this.Context, Resource.String.NAME_MISSING, ToastLength.Long)
                        .Show();
                    return;
                }

                if (!FileHelper.IsValidName(text))
                {
                    Toast.MakeText(this.Context, Resource.String.ERR_BAD_NAME, ToastLength.Long)
                        .Show();
                    return;
                }

                keyboard.Hide();
                onSuccess?.Invoke(text);
            };
            keyboard.Show(initialName);
        }

        /// <summary>
        /// Wraps instead of clamping. With 4 rows, -1 gives 3 and 4 gives 0, and an empty list
        /// gives -1. The past-the-end case also sets _index to 0 as a side effect.
        /// </summary>
        private int ClampIndex(int index)
        {
            if (_listAdapter.ItemCount <= 0)
            {
                return -1;
            }

            if (index < 0)
            {
                return _listAdapter.ItemCount - 1;
            }

            if (index >= _listAdapter.ItemCount)
            {
                return _index = 0;
            }

            return index;
        }

        #endregion

        #region Listeners

        /// <summary>
        /// Unlike RefreshList, this asks for storage permission when it is missing.
        /// </summary>
        private void ListRefreshLayoutOnRefresh(object sender, EventArgs e)
        {
            if (CheckAndRequestStoragePermission((Activity) Context))
            {
                ThreadPool.QueueUserWorkItem(PerformListLoading, this);
            }
        }

        /// <summary>
        /// Gives haptic and optional sound feedback, then selects the tapped row and loads its
        /// crack.
        /// </summary>
        private void ListOnItemClick(int position)
        {
            GuiHelper.Vibrate(Context);

            if (AppSettings.Sound)
            {
                GuiHelper.ClickSound(Context);
            }

            _index = position;
            LoadCrack(_listAdapter.GetItem(position).Name);
        }

        /// <summary>
        /// The dialog cannot be cancelled, so the swiped row is either removed or restored by
        /// RefreshItem when the user chooses no.
        /// </summary>
        private void ListOnItemSwipe(int position, int direction)
        {
            MainActivity context = Activity;
            Alert.Builder builder = new Alert.Builder(context);

            builder.SetCancelable(false)
                .SetText(context.GetText(Resource.String.MSG_BSCAN_DELETE))
                .SetPositiveButton(context.GetText(Resource.String.YES), alert =>
                {
                    MeasureCrack bscan = MainApplication.CurrentCrack;
                    // Whether the current crack is being deleted is worked out before RemoveItem,
                    // while the row's name can still be read.
                    bool deleteCurrentBscan = !bscan.IsDefault && _listAdapter.GetItem(position).Name == bscan.Name;
                    _listAdapter.RemoveItem(position);
                    // Deleting a row above the selection shifts it up: with _index 3, deleting row
                    // 1 gives ClampIndex(2). Deleting the selected row keeps the index, which then
                    // points at the next row or wraps to 0 if it was last.
                    _index = ClampIndex(position < _index ? _index - 1 : _index);

                    if (deleteCurrentBscan)
                    {
                        Activity.ConfigManager.OnDisableOffline();
                    }

                    Activity.SidebarTabs.OnCrackListCountChanged(_listAdapter.ItemCount);
                    alert.Hide();
                })
                .SetNegativeButton(context.GetText(Resource.String.NO), alert =>
                {
                    _listAdapter.RefreshItem(position);
                    alert.Hide();
                });

            builder.Create(false).Show();
            
        }

        /// <summary>
        /// A default crack cannot be renamed.
        /// </summary>
        private void RenameBtnOnClick(object sender, EventArgs e)
        {
            MeasureCrack bscan = MainApplication.CurrentCrack;

            if (bscan.IsDefault)
            {
                return;
            }

            int position = _listAdapter.GetItemPosition(bscan.Name);
            BscanAdapterItem item = _listAdapter.GetItem(position);

            ShowDialog(bscan.Name, text =>
            {
                // If the new name matches another row, that row is removed, and the renamed row's
                // position moves up when the removed row was above it. For example, renaming row 3
                // to the name of row 1 removes row 1 and updates row 2.
                int index = _listAdapter.GetItemPosition(text);

                if (index != -1 && index != position)
                {
                    _listAdapter.RemoveItem(index);

                    if (index < position)
                    {
                        position--;
                    }
                }

                bscan.Rename(text);
                item.Name = text;
                // The report's base path follows the crack's file path after the rename.
                MainApplication.Report.BasePath = bscan.FilePath;
                _listAdapter.NotifyItemChanged(position);
            });
        }

        private void SaveBtnOnClick(object sender, EventArgs e)
        {
            DoSave();
        }

        /// <summary>
        /// In offline mode this leaves it at once without asking; in realtime mode OnDisableOffline
        /// runs only after the user confirms.
        /// </summary>
        private void NewBtnOnClick(object sender, EventArgs e)
        {
            if (MainApplication.CurrentCrack.Config.OfflineMode)
            {
                Activity.ConfigManager.OnDisableOffline();
                return;
            }

            Alert.Builder builder = new Alert.Builder(Context);

            builder.SetCancelable(true)
                .SetNegativeButton(Context.GetText(Resource.String.NO), null)
                .SetText(Context.GetText(Resource.String.MSG_NEW_CONF_RESET_2))
                .SetPositiveButton(Context.GetText(Resource.String.YES), alert =>
                {
                    Activity.ConfigManager.OnDisableOffline();
                    alert.Hide();
                });

            builder.Create(false).Show();
        }

        #endregion
    }
}
