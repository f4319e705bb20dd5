/*
 * Lists the saved maps returned by FileHelper.ListMaps and uses that list to load, save, rename
 * and discard MainApplication.CurrentMap. The directory scan runs on a pool thread and is applied
 * on the UI thread. A click or the prev/next calls load a row by name, a swipe removes a row after
 * confirmation, and _index holds the selected row, wrapped around both ends by ClampIndex. The
 * name prompt also rejects any name already in the list except the one it opened with. A
 * successful load does not hide the loading indicator here, and confirming New in realtime mode
 * also deletes an existing default map.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// Each action reads MainApplication.CurrentMap again and loads, saves or renames that shared
    /// object.
    /// </summary>
    public class MapListSidebar : ASidebar
    {
        private Android.Support.V4.Widget.SwipeRefreshLayout _listRefreshLayout;
        private MapAdapter _listAdapter;
        private RecyclerView _list;
        private SingleIconButton _saveBtn;
        private SingleIconButton _renameBtn;
        private SingleIconButton _newBtn;
        /// <summary>
        /// Position of the selected row and the base for prev/next; ClampIndex yields -1 for it
        /// while the list is empty.
        /// </summary>
        private int _index;
        public MapListSidebar(Context context) : base(context)
        {
            // InitLayout must run first, because InitParams wires up the views and the adapter
            // that it creates.
            InitLayout();
            InitParams();
        }
        private void InitLayout()
        {
            Inflate(Context, Resource.Layout.MapListSidebar, this);
            _listRefreshLayout = FindViewById<Android.Support.V4.Widget.SwipeRefreshLayout>(Resource.Id.listRefreshLayout);
            _list = FindViewById<RecyclerView>(Resource.Id.list);
            _listAdapter = new MapAdapter(new List<MapAdapterItem>());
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
            var itemTouchHelper = new ItemTouchHelper(new MapAdapter.SwipeCallback(_listAdapter));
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
            // Scans only while the adapter is empty, so later starts keep the current rows.
            if (_listAdapter.ItemCount <= 0) RefreshList();
        }
        public override void OnMapChanged()
        {
            NotifyListChanged();
        }
        public void OnLoadItem()
        {
            // Re-clamps first because the list may have shrunk; -1 means the list is empty and
            // nothing is loaded.
            _index = ClampIndex(_index);
            if (_index < 0) return;
            LoadMap(_listAdapter.GetItem(_index).Name);
        }
        public void OnLoadPrevItem()
        {
            // Wraps backwards: with 3 rows and _index 0 this loads row 2.
            _index = ClampIndex(_index - 1);
            if (_index < 0) return;
            LoadMap(_listAdapter.GetItem(_index).Name);
        }
        public void OnLoadNextItem()
        {
            // Wraps forwards: with 3 rows and _index 2 this loads row 0.
            _index = ClampIndex(_index + 1);
            if (_index < 0) return;
            LoadMap(_listAdapter.GetItem(_index).Name);
        }
        public void RefreshList()
        {
            // Checks the permission without requesting it; without the permission the old rows
            // stay and no spinner is shown.
            if (Permissions.CheckStoragePermission(Context))
            {
                _listRefreshLayout.Refreshing = true;
                ThreadPool.QueueUserWorkItem(PerformListLoading, this);
            }
        }
        public void DoSave()
        {
            var map = MainApplication.CurrentMap;
            // The mode is read before the prompt opens, so the branches below follow the mode at
            // the moment Save was pressed.
            var offline = map.Config.OfflineMode;
            // A map with no items has nothing to save.
            if (map.Items.Count <= 0) return;
            // A default map opens the prompt with an empty name, so no old row is removed
            // afterwards.
            string oldName = map.IsDefault ? "" : map.Name;
            ShowDialog(oldName, delegate (string text) {
                var context = Activity;
                context.ShowLoading(context.GetText(Resource.String.SaveLoading));
                ThreadPool.QueueUserWorkItem(delegate (object a) {
                    // Saving blocks on the pool thread; text is refreshed from the map in case
                    // Save stored it under another name.
                    map.Save(text);
                    text = map.Name; // Reassign in case it is different

                    // After a realtime map is saved, the realtime config and the report are reset
                    // and the reporting sidebar reloads its list.
                    if (!offline)
                    {
                        context.ConfigManager.ResetMapToRealtime();
                        MainApplication.Report.Reset();
                        ((ReportingSidebar)Activity.SidebarContent.GetContent(SidebarContentType.Reporting)).RefreshList();
                    }
                    context.RunOnUiThread(() =>
                    {
                        // When an already named map is saved under another name, its row under the
                        // old name is dropped first.
                        if (!string.IsNullOrEmpty(oldName) && oldName != text)
                        {
                            int oldPos = _listAdapter.GetItemPosition(oldName);
                            if (oldPos != -1) _listAdapter.RemoveItem(oldPos);
                        }
                        // The lookup runs after that removal, so pos matches the current rows. A
                        // found row only gets a fresh time; otherwise a row is appended and pos
                        // stays -1.
                        int pos = _listAdapter.GetItemPosition(text);
                        if (pos != -1)
                        {
                            _listAdapter.GetItem(pos).CreateTime = DateTime.Now;
                            _listAdapter.NotifyItemChanged(pos);
                        }
                        else
                        {
                            _listAdapter.Add(new MapAdapterItem()
                            {
                                CreateTime = DateTime.Now,
                                Name = text
                            });
                        }
                        // Offline, the selection moves to the saved row when it already existed;
                        // otherwise _index is just re-clamped. Example: offline, name found at row
                        // 3 gives _index 3.
                        _index = offline ? ClampIndex(pos != -1 ? pos : _index) : ClampIndex(_index);
                        Activity.SidebarTabs.OnMapListCountChanged(_listAdapter.ItemCount);
                        context.HideLoading();
                    });
                });
            });
        }
        protected void NotifyListChanged()
        {
            _listAdapter.NotifyDataSetChanged();
        }
        private void DeleteCurrentMap()
        {
            var map = MainApplication.CurrentMap;
            if (map.IsDefault) return;

            int pos = _listAdapter.GetItemPosition(map.Name);
            _listAdapter.RemoveItem(pos);   // No need to check return value - it's current map
            _index = ClampIndex(_index);    // So index can't be -1
            Activity.ConfigManager.OnDisableOffline();
            Activity.SidebarTabs.OnMapListCountChanged(_listAdapter.ItemCount);
        }
        /// <summary>
        /// Picking the map that is already loaded calls OnDisableOffline instead of reloading it.
        /// </summary>
        private void LoadMap(string name)
        {
            var map = MainApplication.CurrentMap;
            var context = Activity;
            if (name == map.Name)
            {
                context.ConfigManager.OnDisableOffline();
                return;
            }
            // The load is passed to CheckRealtimeMap as a callback and runs only if and when that
            // method invokes it.
            if (!map.Config.OfflineMode)    // If the current one is realtime, be careful
            {
                // Check if current map is saved, then load it, then start measurement
                context.ConfigManager.CheckRealtimeMap(() =>
                {
                    context.ShowLoading(context.GetText(Resource.String.LoadLoading));
                    ThreadPool.QueueUserWorkItem((a) =>
                    {
                        bool success = map.Load(name);
                        context.RunOnUiThread(() =>
                        {
                            if (success)
                                context.ConfigManager.OnEnableOffline();
                            // Only a failed load hides the indicator here; after a success it
                            // stays shown in every measurement mode.
                            if (!success)
                                context.HideLoading();
                        });
                    });
                });
            }
            else
            {
                // Already offline: the load runs at once, with the same result handling as the
                // realtime path.
                context.ShowLoading(context.GetText(Resource.String.LoadLoading));
                ThreadPool.QueueUserWorkItem((a) =>
                {
                    bool success = map.Load(name);
                    context.RunOnUiThread(() =>
                    {
                        if (success)
                            context.ConfigManager.OnEnableOffline();
                        if (!success)
                            context.HideLoading();
                    });
                });
            }
        }
        private void PerformListLoading(object state)
        {
            // Runs on a pool thread; each map is one directory, and the directory named tmp is
            // skipped.
            var dirs = FileHelper.ListMaps();
            List<MapAdapterItem> items = new List<MapAdapterItem>();
            foreach (var dir in dirs)
            {
                if (dir.Name == "tmp") continue;
                items.Add(new MapAdapterItem() { CreateTime = dir.CreationTime, Name = dir.Name });
            }
            Activity.RunOnUiThread(() =>
            {
                // The list is swapped in on the UI thread, and the selection follows the loaded
                // map when it is listed; otherwise the old _index is clamped, so 5 rows with old
                // _index 7 give 0.
                _listAdapter.SetItems(items);
                int pos = _listAdapter.GetItemPosition(MainApplication.CurrentMap.Name);
                _index = ClampIndex(pos != -1 ? pos : _index);
                Activity.SidebarTabs.OnMapListCountChanged(_listAdapter.ItemCount);
                _listRefreshLayout.Refreshing = false;
            });
        }
        /// <summary>
        /// Prompts for a trimmed name that is non-empty, valid and not taken by another row, and
        /// passes only such a name to onSuccess. When the permission call returns false, no prompt
        /// is shown.
        /// </summary>
        private void ShowDialog(string initialName, Action<string> onSuccess)
        {
            if (!Permissions.CheckAndRequestStoragePermission((Activity)Context)) return;
            // A rejected name leaves the keyboard open with a toast; the keyboard is hidden by
            // hand only once the name is accepted.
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
                // Any name already listed is rejected, except the name the prompt opened with.
                if (text != initialName && _listAdapter.GetItemPosition(text) >= 0)    // Name taken
                {
                    Toast.MakeText(Context, Resource.String.Toast_NameTaken, ToastLength.Long).Show();
                    return;
                }
                keyboard.Hide();
                onSuccess.Invoke(text);
            };
            keyboard.Show(initialName);
        }
        /// <summary>
        /// Wraps an index into the rows: an empty list gives -1, any negative value gives the last
        /// row, and any value at or past the end gives 0 and also sets _index to 0. With 4 rows: -1
        /// gives 3, 4 gives 0.
        /// </summary>
        private int ClampIndex(int index)
        {
            if (_listAdapter.ItemCount <= 0) return -1;
            if (index < 0) return _listAdapter.ItemCount-1;
            if (index >= _listAdapter.ItemCount) return _index = 0;
            return index;
        }
        /// <summary>
        /// Pull-to-refresh may request the permission, and the layout's own spinner is already
        /// showing.
        /// </summary>
        private void ListRefreshLayoutOnRefresh(object sender, EventArgs e)
        {
            if (Permissions.CheckAndRequestStoragePermission(Activity))
            {
                ThreadPool.QueueUserWorkItem(PerformListLoading, this);
            }
        }
        /// <summary>
        /// A click sets _index to the clicked position without clamping and loads that row.
        /// </summary>
        private void ListOnItemClick(int position)
        {
            GuiHelper.Vibrate(Context);
            if (AppSettings.Sound) GuiHelper.ClickSound(Context);
            _index = position;
            LoadMap(_listAdapter.GetItem(position).Name);
        }
        /// <summary>
        /// A swiped row is removed only after Yes; the alert cannot be dismissed without choosing
        /// an answer.
        /// </summary>
        private void ListOnItemSwipe(int position, int direction)
        {
            var context = Activity;
            var alert = new Alert.Builder(context)
                .SetCancelable(false)
                .SetText(context.GetText(Resource.String.DeleteMap))
                .SetPositiveButton(context.GetText(Resource.String.Alert_Yes), (d) =>
                {
                    var map = MainApplication.CurrentMap;
                    // This is read before the row disappears: removing the row of the loaded,
                    // non-default map also calls OnDisableOffline.
                    bool needTODisableOffline = !map.IsDefault && _listAdapter.GetItem(position).Name == map.Name;

                    _listAdapter.RemoveItem(position);
                    // Removing a row above the selection shifts _index down, so _index 4 with row
                    // 1 removed gives 3; removing the selected last row wraps _index to 0.
                    _index = ClampIndex(position < _index ? _index - 1 : _index);
                    if (needTODisableOffline) context.ConfigManager.OnDisableOffline();
                    Activity.SidebarTabs.OnMapListCountChanged(_listAdapter.ItemCount);
                    d.Hide();
                })
                .SetNegativeButton(context.GetText(Resource.String.Alert_No), (d) =>
                {
                    // Declining redraws the swiped row, so it is shown again.
                    _listAdapter.RefreshItem(position);
                    d.Hide();
                });
            alert.Create(false).Show();
        }
        private void RenameBtnOnClick(object sender, EventArgs e)
        {
            var map = MainApplication.CurrentMap;
            // A default map has no row and cannot be renamed.
            if (map.IsDefault) return;

            int pos = _listAdapter.GetItemPosition(map.Name);
            var item = _listAdapter.GetItem(pos);
            ShowDialog(map.Name, delegate (string text) {
                // The prompt rejects every other listed name, so re-entering the current name is
                // the only listed name that can arrive here, and it changes nothing.
                if (text == map.Name) return;
                // Check if Maps contain the new name and remove it
                int otherPos = _listAdapter.GetItemPosition(text);
                if (otherPos != -1) _listAdapter.RemoveItem(otherPos);
                // Perform renaming
                map.Rename(text);
                item.Name = text;
                // The report's base path follows the map's new file path after the rename.
                MainApplication.Report.BasePath = map.FilePath;
                _listAdapter.NotifyItemChanged(pos);
            });
        }
        private void SaveBtnOnClick(object sender, EventArgs e)
        {
            DoSave();
        }
        private void NewBtnOnClick(object sender, EventArgs e)
        {
            var map = MainApplication.CurrentMap;
            // Offline, the button calls OnDisableOffline at once; in realtime mode it asks first,
            // and Cancel or dismissing the alert does nothing.
            if (map.Config.OfflineMode)
            {
                Activity.ConfigManager.OnDisableOffline();
                return;
            }
            var alert = new Alert.Builder(Context)
                .SetCancelable(true)
                .SetNegativeButton(Context.GetText(Resource.String.Alert_Cancel))
                .SetText(Context.GetText(Resource.String.DiscardMapRealtime))
                .SetPositiveButton(Context.GetText(Resource.String.Alert_Yes), (d) =>
                {
                    // Yes deletes the default map when MeasureMap.CheckDefault returns true, then
                    // calls OnDisableOffline.
                    if (MeasureMap.CheckDefault()) MeasureMap.DeleteDefault();
                    Activity.ConfigManager.OnDisableOffline();
                    d.Hide();
                });
            alert.Create(false).Show();
        }
    }
}
