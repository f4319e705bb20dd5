/*
 * Lists the saved Bscans returned by FileHelper.ListBscans in a swipe-to-refresh RecyclerView and
 * uses that list to load, save, rename and discard MainApplication.CurrentBscan. The directory
 * scan runs on a pool thread and its result is applied to the adapter on the UI thread. A click,
 * OnLoadItem or the prev/next calls load a row by name through LoadBscan, and a swipe removes a
 * row once the user confirms. The _index field is the selection state all these paths share;
 * ClampIndex re-fits it to the list after changes and wraps it around both ends. Save and rename
 * get their name from ShowDialog, which passes on only a trimmed, valid name.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CoreLibrary.Utils;
using Jalbetor.Adapters;
using Jalbetor.Classes;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;
using Android.Runtime;
using Java.Text;
using Android.App;
using Android.Views.InputMethods;
using Android.Views.Animations;

namespace Jalbetor.UI.Sidebars
{
    /// <summary>
    /// Each action reads MainApplication.CurrentBscan again and loads, saves or renames that shared
    /// object, not a copy held by this sidebar.
    /// </summary>
    public class BscanListSidebar : ASidebar
    {
        private Android.Support.V4.Widget.SwipeRefreshLayout _listRefreshLayout;
        private BscanAdapter _listAdapter;
        private RecyclerView _list;
        private SingleIconButton _saveBtn;
        private SingleIconButton _renameBtn;
        private SingleIconButton _newBtn;
        /// <summary>
        /// Position of the selected row and the base for OnLoadPrevItem and OnLoadNextItem;
        /// ClampIndex yields -1 for it while the list is empty.
        /// </summary>
        private int _index;
        public BscanListSidebar(Context context) : base(context)
        {
            // InitLayout must run first, because InitParams wires up the views and the adapter
            // that it creates.
            InitLayout();
            InitParams();
        }
        private void InitLayout()
        {
            Inflate(Context, Resource.Layout.BscanListSidebar, this);
            _listRefreshLayout = FindViewById<Android.Support.V4.Widget.SwipeRefreshLayout>(Resource.Id.listRefreshLayout);
            _list = FindViewById<RecyclerView>(Resource.Id.list);
            _listAdapter = new BscanAdapter(new List<BscanAdapterItem>());
            _saveBtn = FindViewById<SingleIconButton>(Resource.Id.saveBtn);
            _renameBtn = FindViewById<SingleIconButton>(Resource.Id.renameBtn);
            _newBtn = FindViewById<SingleIconButton>(Resource.Id.newBtn);
        }

        private void InitParams()
        {
            var dividerItemDecoration = new DividerItemDecoration(Context, DividerItemDecoration.Vertical);
            dividerItemDecoration.SetDrawable(Context.GetDrawable(Resource.Drawable.divider_item));
            _list.SetLayoutManager(new LinearLayoutManager(Context));
            _list.AddItemDecoration(dividerItemDecoration);
            _list.SetAdapter(_listAdapter);

            // Attaches the adapter's SwipeCallback to the list for swipe gestures; the adapter
            // reports swipes and clicks through the events subscribed below.
            var itemTouchHelper = new ItemTouchHelper(new BscanAdapter.SwipeCallback(_listAdapter));
            itemTouchHelper.AttachToRecyclerView(_list);
            _listAdapter.ItemClicked += ListOnItemClick;
            _listAdapter.ItemSwiped += ListOnItemSwipe;
            _listRefreshLayout.Refresh += ListRefreshLayoutOnRefresh;
            _saveBtn.Click += SaveBtnOnClick;
            _renameBtn.Click += RenameBtnOnClick;
            _newBtn.Click += NewBtnOnClick;
        }
        public override void OnActivityStart()
        {
            // Scans only while the adapter is still empty, so later starts keep the current rows;
            // pull-to-refresh or a direct RefreshList call rescans.
            if (_listAdapter.ItemCount <= 0) RefreshList();
        }
        public override void OnBscanChanged()
        {
            // Redraws every row from the adapter's current items without scanning the directories
            // again.
            NotifyListChanged();
        }
        public void OnLoadItem()
        {
            // Re-clamps first because the list may have shrunk since _index was set; a -1 result
            // means the list is empty and nothing is loaded.
            _index = ClampIndex(_index);
            if (_index < 0) return;
            LoadBscan(_listAdapter.GetItem(_index).Name);
        }
        public void OnLoadPrevItem()
        {
            // Steps back with wrap-around: with 3 rows and _index 0, ClampIndex(-1) gives 2, the
            // last row.
            _index = ClampIndex(_index - 1);
            if (_index < 0) return;
            LoadBscan(_listAdapter.GetItem(_index).Name);
        }
        public void OnLoadNextItem()
        {
            // Steps forward with wrap-around: with 3 rows and _index 2, ClampIndex(3) gives 0, the
            // first row.
            _index = ClampIndex(_index + 1);
            if (_index < 0) return;
            LoadBscan(_listAdapter.GetItem(_index).Name);
        }
        public void RefreshList()
        {
            // This only checks the storage permission and never requests it; without the
            // permission the spinner is not started and the old rows stay.
            if (Permissions.CheckStoragePermission(Context))
            {
                _listRefreshLayout.Refreshing = true;
                // PerformListLoading scans on the pool thread, then posts the result to the UI
                // thread and clears Refreshing there.
                ThreadPool.QueueUserWorkItem(PerformListLoading, this);
            }
        }
        public void DoSave()
        {
            var bscan = MainApplication.CurrentBscan;
            // The mode is read before the prompt opens, so the branches below follow the mode the
            // Bscan was in when Save was pressed.
            var offline = bscan.Config.OfflineMode;
            // Nothing is saved until both the raw data and the measurement data exist.
            if (bscan.RawData == null || bscan.MeasureData == null) return;
            // A default Bscan opens the prompt with an empty name, which also means no old row is
            // removed after saving.
            string oldName = bscan.IsDefault ? "" : bscan.Name;
            ShowDialog(oldName, delegate(string text) {
                var context = Activity;
                context.ShowLoading(context.GetText(Resource.String.SaveLoading));
                ThreadPool.QueueUserWorkItem(delegate(object a) {
                    // Saving blocks, so it runs on a pool thread behind the loading indicator; the
                    // adapter is touched only inside the later RunOnUiThread.
                    bscan.Save(text);
                    text = bscan.Name; // Reassign in case it is different

                    // After a realtime Bscan is saved, the realtime config and the report are
                    // reset and the reporting sidebar reloads its list.
                    if (!offline)
                    {
                        context.ConfigManager.ResetBscanToRealtime();
                        MainApplication.Report.Reset();
                        ((ReportingSidebar)Activity.SidebarContent.GetContent(SidebarContentType.Reporting)).RefreshList();
                    }
                    context.RunOnUiThread(() =>
                    {
                        // When an already named Bscan is saved under another name, its row under
                        // the old name is dropped before the new name is looked up.
                        if (!string.IsNullOrEmpty(oldName) && oldName != text)
                        {
                            int oldPos = _listAdapter.GetItemPosition(oldName);
                            if (oldPos != -1) _listAdapter.RemoveItem(oldPos);
                        }
                        // The lookup runs after that removal, so pos matches the current rows. An
                        // existing row only gets a fresh time; otherwise a row is appended and pos
                        // stays -1.
                        int pos = _listAdapter.GetItemPosition(text);
                        if (pos != -1)
                        {
                            _listAdapter.GetItem(pos).CreateTime = DateTime.Now;
                            _listAdapter.NotifyItemChanged(pos);
                        }
                        else
                        {
                            _listAdapter.Add(new BscanAdapterItem()
                            {
                                CreateTime = DateTime.Now,
                                Name = text
                            });
                        }
                        // Offline, the selection moves to the saved row when that row already
                        // existed; otherwise, and always in realtime mode, _index is re-clamped.
                        // Example: offline with the name at row 2 gives _index 2; a newly appended
                        // name leaves _index unchanged.
                        _index = offline ? ClampIndex(pos != -1 ? pos : _index) : ClampIndex(_index);
                        // The tabs get the count after every save, because a row may have been
                        // added, removed or both.
                        Activity.SidebarTabs.OnBscanListCountChanged(_listAdapter.ItemCount);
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
            var bscan = MainApplication.CurrentBscan;
            if (bscan.IsDefault) return;

            int pos = _listAdapter.GetItemPosition(bscan.Name);
            _listAdapter.RemoveItem(pos);   // No need to check return value - it's current Bscan
            _index = ClampIndex(_index);    // So index can't be -1
            Activity.ConfigManager.OnDisableOffline();
            Activity.SidebarTabs.OnBscanListCountChanged(_listAdapter.ItemCount);
        }
        private void LoadBscan(string name)
        {
            // Picking the Bscan that is already loaded does not reload it; OnDisableOffline is
            // called instead.
            var bscan = MainApplication.CurrentBscan;
            var context = Activity;
            if (name == bscan.Name)
            {
                context.ConfigManager.OnDisableOffline();
                return;
            }
            // The load is passed to CheckRealtimeBscan as a callback, so it happens only if and
            // when that method invokes it.
            if (!bscan.Config.OfflineMode)    // If the current one is realtime, be careful
            {
                // Check if current Bscan is saved, then load it, then start measurement
                context.ConfigManager.CheckRealtimeBscan(() =>
                {
                    context.ShowLoading(context.GetText(Resource.String.LoadLoading));
                    ThreadPool.QueueUserWorkItem((a) =>
                    {
                        // Load blocks on the pool thread, and its bool result is carried to the UI
                        // thread, where a success switches on offline mode.
                        bool success = bscan.Load(name);
                        context.RunOnUiThread(() =>
                        {
                            if (success)
                                context.ConfigManager.OnEnableOffline();
                            // After a successful load the indicator is hidden here only in
                            // Array measurement mode; otherwise it stays up after
                            // OnEnableOffline.
                            if (!success || bscan.Config.MeasurementMode == Ogl.Compute.ConfigMeasurementMode.Array)
                                context.HideLoading();
                        });
                    });
                });
            }
            else
            {
                // Already offline: the load runs at once, with the same success and indicator
                // handling as the realtime path.
                context.ShowLoading(context.GetText(Resource.String.LoadLoading));
                ThreadPool.QueueUserWorkItem((a) =>
                {
                    bool success = bscan.Load(name);
                    context.RunOnUiThread(() =>
                    {
                        if (success)
                            context.ConfigManager.OnEnableOffline();
                        if (!success || bscan.Config.MeasurementMode == Ogl.Compute.ConfigMeasurementMode.Array)
                            context.HideLoading();
                    });
                });
            }
        }
        private void PerformListLoading(object state)
        {
            // Runs on a pool thread and does not read the state argument. Each saved Bscan is one
            // directory, and its row takes the directory's name and creation time.
            var dirs = FileHelper.ListBscans();
            List<BscanAdapterItem> items = new List<BscanAdapterItem>();
            foreach (var dir in dirs)
            {
                // The directory named tmp is never listed.
                if (dir.Name == "tmp") continue;
                items.Add(new BscanAdapterItem() { CreateTime = dir.CreationTime, Name = dir.Name });
            }
            // Adapter changes belong on the UI thread, so the finished list is handed over there
            // in one step.
            Activity.RunOnUiThread(() =>
            {
                _listAdapter.SetItems(items);
                // The selection follows the loaded Bscan when it is in the new list; otherwise the
                // old _index is clamped. Example: 5 rows, old _index 7, name not found gives 0.
                int pos = _listAdapter.GetItemPosition(MainApplication.CurrentBscan.Name);
                _index = ClampIndex(pos != -1 ? pos : _index);
                Activity.SidebarTabs.OnBscanListCountChanged(_listAdapter.ItemCount);
                // Stops the spinner for both RefreshList and pull-to-refresh.
                _listRefreshLayout.Refreshing = false;
            });
        }
        /// <summary>
        /// Prompts for a name on the custom Keyboard and calls onSuccess only with a trimmed name
        /// that is non-empty and passes FileHelper.IsValidName. If the permission call returns
        /// false, no prompt is shown and onSuccess is not called for that attempt.
        /// </summary>
        private void ShowDialog(string initialName, Action<string> onSuccess)
        {
            if (!Permissions.CheckAndRequestStoragePermission((Activity)Context)) return;
            // AutohideOnDone is off, so a rejected name leaves the keyboard open with a toast for
            // correction; the keyboard is hidden by hand once a name is accepted.
            var keyboard = new Keyboard(Context) { AutohideOnDone = false };
            keyboard.Done += (text) =>
            {
                text = text.Trim();
                if (string.IsNullOrEmpty(text)) // No name
                {
                    Toast.MakeText(Context, Resource.String.Name_IsEmpty, ToastLength.Long).Show();
                    return;
                }
                if (!FileHelper.IsValidName(text)) {    // Invalid name
                    Toast.MakeText(Context, Resource.String.Name_InvalidName, ToastLength.Long).Show();
                    return;
                }
                keyboard.Hide();
                onSuccess.Invoke(text);
            };
            keyboard.Show(initialName);
        }
        /// <summary>
        /// Fits an index into the rows with wrap-around: an empty list gives -1, any negative value
        /// gives the last row, and any value at or past the end gives 0. With 4 rows: -1 gives 3, 4
        /// gives 0, 2 stays 2. The wrap-to-0 branch also writes 0 into _index.
        /// </summary>
        private int ClampIndex(int index)
        {
            if (_listAdapter.ItemCount <= 0) return -1;
            if (index < 0) return _listAdapter.ItemCount-1;
            if (index >= _listAdapter.ItemCount) return _index = 0;
            return index;
        }
        /// <summary>
        /// Pull-to-refresh handler; unlike RefreshList it may request the permission, and
        /// SwipeRefreshLayout already shows its spinner from the gesture.
        /// </summary>
        private void ListRefreshLayoutOnRefresh(object sender, EventArgs e)
        {
            if (Permissions.CheckAndRequestStoragePermission(Activity))
            {
                ThreadPool.QueueUserWorkItem(PerformListLoading, this);
            }
        }
        /// <summary>
        /// A click sets _index straight to the clicked position, without clamping, and loads that
        /// row.
        /// </summary>
        private void ListOnItemClick(int position)
        {
            GuiHelper.Vibrate(Context);
            if (AppSettings.Sound) GuiHelper.ClickSound(Context);
            _index = position;
            LoadBscan(_listAdapter.GetItem(position).Name);
        }
        /// <summary>
        /// A swiped row is removed only after Yes; SetCancelable(false) means the alert cannot be
        /// dismissed without choosing an answer.
        /// </summary>
        private void ListOnItemSwipe(int position, int direction)
        {
            var context = Activity;
            var alert = new Alert.Builder(context)
                .SetCancelable(false)
                .SetText(context.GetText(Resource.String.DeleteBscan))
                .SetPositiveButton(context.GetText(Resource.String.Alert_Yes), (d) =>
                {
                    // Load values before delete
                    var bscan = MainApplication.CurrentBscan;
                    // This is read before the removal, while the row still exists: removing the
                    // row of the loaded, non-default Bscan also calls OnDisableOffline.
                    bool needTODisableOffline = !bscan.IsDefault && _listAdapter.GetItem(position).Name == bscan.Name;
                    // Remove the item and select another
                    _listAdapter.RemoveItem(position);
                    // Keeps _index on the same Bscan when a row above it is removed, e.g. _index 4
                    // with row 1 removed gives 3. Removing the selected row leaves _index on the
                    // row that moved up, or wraps to 0 if it was the last row.
                    _index = ClampIndex(position < _index ? _index - 1 : _index);
                    if (needTODisableOffline) context.ConfigManager.OnDisableOffline();
                    Activity.SidebarTabs.OnBscanListCountChanged(_listAdapter.ItemCount);
                    d.Hide();
                })
                .SetNegativeButton(context.GetText(Resource.String.Alert_No), (d) =>
                {
                    // Declining redraws the swiped row, so it is shown again after the swipe.
                    _listAdapter.RefreshItem(position);
                    d.Hide();
                });
            alert.Create(false).Show();
        }
        private void RenameBtnOnClick(object sender, EventArgs e)
        {
            var bscan = MainApplication.CurrentBscan;
            // A default Bscan has no row in the list and cannot be renamed.
            if (bscan.IsDefault) return;

            // pos and item are captured before the prompt opens and are reused in the callback.
            int pos = _listAdapter.GetItemPosition(bscan.Name);
            var item = _listAdapter.GetItem(pos);
            ShowDialog(bscan.Name, delegate (string text) {
                // Check if Bscans contain the new name and remove it
                int otherPos = _listAdapter.GetItemPosition(text);
                // A row already holding the target name is removed, so two rows never show the
                // same name; a removed row above the renamed one shifts pos.
                if (otherPos != -1 && otherPos != pos)
                {
                    _listAdapter.RemoveItem(otherPos);
                    if (otherPos < pos) pos--;
                }
                // Perform renaming
                bscan.Rename(text);
                // Renaming the captured item keeps its row in place under the new name, and the
                // report's base path follows the Bscan's new file path.
                item.Name = text;
                MainApplication.Report.BasePath = bscan.FilePath;
                _listAdapter.NotifyItemChanged(pos);
            });
        }
        private void SaveBtnOnClick(object sender, EventArgs e)
        {
            DoSave();
        }
        private void NewBtnOnClick(object sender, EventArgs e)
        {
            // Offline, the button calls OnDisableOffline at once. In realtime mode it first asks
            // whether to discard the current data, and only Yes calls OnDisableOffline.
            var bscan = MainApplication.CurrentBscan;
            var offline = bscan.Config.OfflineMode;
            if (offline)
            {
                Activity.ConfigManager.OnDisableOffline();
                return;
            }
            var alert = new Alert.Builder(Context)
                .SetCancelable(true)
                .SetNegativeButton(Context.GetText(Resource.String.Alert_Cancel))
                .SetText(Context.GetText(Resource.String.DiscardBscanRealtime))
                .SetPositiveButton(Context.GetText(Resource.String.Alert_Yes), (d) =>
                {
                    Activity.ConfigManager.OnDisableOffline();
                    d.Hide();
                });
            alert.Create(false).Show();
        }
    }
}
