/*
 * Keeps a list view in step with the shared report held by MainApplication.Report. The adapter
 * starts from the report's items, and every edit, swipe-delete or drag is applied to the report
 * and then to the adapter, so one position refers to the same entry in both. Lifecycle, mode and
 * data-change events reset the report, either fully or only its base path, and then reload the
 * list. List loading is queued on the thread pool but does all its work back on the UI thread,
 * while PDF generation runs on a worker thread. Sharing and viewing both use the report's
 * ReportDocument path and show an alert instead when it is empty.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V4.Provider;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using CoreLibrary;
using CoreLibrary.Utils;
using Java.IO;
using Jalbetor.Adapters;
using Jalbetor.Classes;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;
using Exception = System.Exception;
using Permissions = CoreLibrary.Utils.Permissions;
using AppSettings = Jalbetor.Utils.AppSettings;

namespace Jalbetor.UI.Sidebars
{
    /// <summary>
    /// Side panel gathering captioned images into a report, building it as a PDF and sharing or
    /// opening it.
    /// </summary>
    public class ReportingSidebar : ASidebar
    {

        #region Components

        private SwipeRefreshLayout _listRefreshLayout;
        /// <summary>
        /// Built over MainApplication.Report.Items in InitLayout; the listeners index the report
        /// and this adapter with the same position, so their orders must never drift apart.
        /// </summary>
        private ReportAdapter _listAdapter;

        private RecyclerView _list;

        private SingleIconButton _addBtn;
        private SingleIconButton _clearBtn;
        private SingleIconButton _shareBtn;
        private SingleIconButton _viewBtn;
        private SingleIconButton _generateBtn;

        #endregion

        #region Constructors

        /// <summary>
        /// InitLayout has to run first, because InitParams configures and wires the views and the
        /// adapter that InitLayout looks up.
        /// </summary>
        public ReportingSidebar(Context context) : base(context)
        {
            InitLayout();
            InitParams();
        }

        #endregion

        #region Initialization

        private void InitLayout()
        {
            View.Inflate(Context, Resource.Layout.sidebar_reporting, this);

            _listRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.refreshLayout);
            _list = FindViewById<RecyclerView>(Resource.Id.list);

            // The adapter starts from the report's current items, so entries already in the report
            // show as soon as the panel is built.
            _listAdapter = new ReportAdapter(MainApplication.Report.Items);

            _addBtn = FindViewById<SingleIconButton>(Resource.Id.addBtn);
            _clearBtn = FindViewById<SingleIconButton>(Resource.Id.clearBtn);
            _viewBtn = FindViewById<SingleIconButton>(Resource.Id.viewBtn);
            _shareBtn = FindViewById<SingleIconButton>(Resource.Id.shareBtn);
            _generateBtn = FindViewById<SingleIconButton>(Resource.Id.generateBtn);
        }

        private void InitParams()
        {
            DividerItemDecoration dividerItemDecoration = new DividerItemDecoration(Context, DividerItemDecoration.Vertical);

            dividerItemDecoration.SetDrawable(Context.GetDrawable(Resource.Drawable.sidebar_list_divider));
            _list.SetLayoutManager(new LinearLayoutManager(Context));
            _list.AddItemDecoration(dividerItemDecoration);
            _list.SetAdapter(_listAdapter);

            // The touch helper drives swipe and drag gestures on the list; the adapter reports
            // them through the ItemSwiped and ItemMoved events wired just below.
            new ItemTouchHelper(new ReportAdapter.TouchCallback(_listAdapter)).AttachToRecyclerView(_list);

            _listAdapter.ItemClicked += ListOnItemClick;
            _listAdapter.ItemSwiped += ListOnItemSwipe;
            _listAdapter.ItemMoved += ListOnItemMove;
            
            // Pull-to-refresh goes through ListRefreshLayoutOnRefresh, which requests storage
            // permission, whereas RefreshList only checks it.
            _listRefreshLayout.Refresh += ListRefreshLayoutOnRefresh;
            _addBtn.Click += AddBtnOnClick;
            _clearBtn.Click += ClearBtnOnClick;
            _shareBtn.Click += ShareBtnOnClick;
            _viewBtn.Click += ViewBtnOnClick;
            _generateBtn.Click += GenerateBtnOnClick;
        }

        #endregion

        #region Events

        /// <summary>
        /// Resuming the activity or changing mode clears the report; a change of B-scan, crack or
        /// map only resets its base path.
        /// </summary>
        public override void OnActivityResume()
        {
            // The reset comes before RefreshList, so the reload shows the report in its state
            // after the reset.
            MainApplication.Report.Reset();
            RefreshList();
        }

        public override void OnModeChanged(ModeOption mode)
        {
            MainApplication.Report.Reset();
            RefreshList();
        }

        public override void OnBscanChanged()
        {
            MainApplication.Report.ResetBasePath();
            RefreshList();
        }

        public override void OnCrackChanged()
        {
            MainApplication.Report.ResetBasePath();
            RefreshList();
        }

        public override void OnMapChanged()
        {
            MainApplication.Report.ResetBasePath();
            RefreshList();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds to the report first; the adapter then takes the last report item, so both lists
        /// stay in the same order.
        /// </summary>
        public void OnAddItem(Bitmap image, string title, string text = null)
        {
            Reporting report = MainApplication.Report;
            report.AddItem(image, title, text);

            // The report is changed on the calling thread and the adapter only on the UI thread;
            // the item handed over is whatever is last in Items when this callback runs.
            Activity.RunOnUiThread(() =>
            {
                _listAdapter.Add(report.Items[report.Items.Count - 1]);
            });
        }

        public void RefreshList()
        {
            // Only checks the permission without asking for it; when it is missing, the spinner is
            // not turned on and the list is left as it is.
            if (Permissions.CheckStoragePermission(Context))
            {
                _listRefreshLayout.Refreshing = true;
                // The spinner turned on here is turned off inside PerformListLoading's UI
                // callback, once the adapter has its new items.
                ThreadPool.QueueUserWorkItem(PerformListLoading, this);
            }
        }

        private void PerformListLoading(object state)
        {
            Activity.RunOnUiThread(() =>
            {
                // The adapter is given the report's Items again, so a Reset or Clear of the report
                // shows up in the list.
                _listAdapter.SetItems(
                    MainApplication.Report.Items
                );
                _listRefreshLayout.Refreshing = false;
            });
        }

        #endregion

        #region Listeners

        private void ListRefreshLayoutOnRefresh(object sender, EventArgs e)
        {
            if (Permissions.CheckAndRequestStoragePermission((Activity) Context))
            {
                // The pull gesture has already shown the spinner, so only the load is queued here;
                // PerformListLoading turns the spinner off.
                ThreadPool.QueueUserWorkItem(PerformListLoading, this);
            }
        }

        /// <summary>
        /// Edits the title and text of the tapped item; an empty title is rejected and the keyboard
        /// stays open.
        /// </summary>
        private void ListOnItemClick(int position)
        {
            GuiHelper.Vibrate(Context);

            if (AppSettings.Sound)
            {
                GuiHelper.ClickSound(Context);
            }

            Reporting report = MainApplication.Report;
            // The report item is taken when the row is tapped, while the adapter item is looked up
            // again by the same position when Done fires.
            ReportItem item = report.Items[position];

            ReportKeyboard keyboard = new ReportKeyboard(Context)
            {
                AutohideOnDone = false
            };
            keyboard.Done += (title, text) =>
            {
                ReportItem reportItem = _listAdapter.GetItem(position);
                // Both fields are trimmed, but only the title must be non-empty; an empty text is
                // stored as empty.
                title = title.Trim();
                text = text.Trim();

                if (string.IsNullOrEmpty(title))
                {
                    Toast.MakeText(Context, Resource.String.NAME_MISSING, ToastLength.Long)
                        .Show();
                    return;
                }

                // Both the report item and the adapter item are updated, and the report is saved
                // straight away.
                item.Title = reportItem.Title = title;
                item.Text = reportItem.Text = text;
                // RefreshItem redraws only this row instead of the whole list.
                _listAdapter.RefreshItem(position);
                report.Save();
                keyboard.Hide();
            };
            // The keyboard opens prefilled with the item's raw image, title and text, so an edit
            // starts from the stored values.
            keyboard.Show(item.RawImage, item.Title, item.Text);
        }

        private void ListOnItemSwipe(int position)
        {
            // Yes removes the entry at position from both lists; No redraws that row so the
            // swiped-away row comes back into view.
            MainActivity context = Activity;
            Alert.Builder builder = new Alert.Builder(context);

            builder.SetCancelable(false)
                .SetText(context.GetText(Resource.String.MSG_REPORTING_DELETE))
                .SetPositiveButton(context.GetText(Resource.String.YES), alert =>
                {
                    // The report and the adapter are changed in the same order so their positions
                    // stay in line.
                    MainApplication.Report.RemoveItem(position);
                    _listAdapter.RemoveItem(position);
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
        /// Drag-reordering swaps in the report and the adapter so both keep the same order.
        /// </summary>
        private void ListOnItemMove(int fromPosition, int toPosition)
        {
            MainApplication.Report.SwapItems(fromPosition, toPosition);
            _listAdapter.SwapItems(fromPosition, toPosition);
        }

        private void AddBtnOnClick(object sender, EventArgs e)
        {
            // ActionOpenDocument with CategoryOpenable opens the system picker for openable
            // images; the chosen image comes back to the activity's result handler, not to this
            // panel.
            Intent intent = new Intent(Intent.ActionOpenDocument);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("image/*");
            // Request code 101 tells the activity result handler that the chosen image is meant
            // for the report.
            Activity.StartActivityForResult(intent, 101);
        }

        private void ClearBtnOnClick(object sender, EventArgs e)
        {
            // An empty report skips the confirmation dialog entirely, since there is nothing to
            // clear.
            if (MainApplication.Report.Items.Count <= 0)
            {
                return;
            }

            MainActivity context = Activity;
            Alert.Builder builder = new Alert.Builder(context);

            builder.SetCancelable(false)
                .SetText(context.GetText(Resource.String.MSG_REPORTING_CLEAR))
                .SetPositiveButton(context.GetText(Resource.String.YES), alert =>
                {
                    // Clear empties the report, and RefreshList then reloads the adapter from the
                    // now-empty Items.
                    MainApplication.Report.Clear();
                    RefreshList();
                    alert.Hide();
                })
                .SetNegativeButton(context.GetText(Resource.String.NO), alert =>
                {
                    alert.Hide();
                });

            builder.Create(false).Show();
        }

        /// <summary>
        /// Shares the last generated PDF through a FileProvider URI with read permission granted to
        /// the receiving app.
        /// </summary>
        private void ShareBtnOnClick(object sender, EventArgs e)
        {
            string reportDocument = MainApplication.Report.ReportDocument;

            if (string.IsNullOrEmpty(reportDocument))
            {
                Alert.Show(Context, Context.GetText(Resource.String.MSG_REPORT_NOT_EXISTS));
                return;
            }

            // The authority is the package name plus ".provider", which must match a FileProvider
            // declared for the app; otherwise GetUriForFile throws.
            Java.IO.File file = new Java.IO.File(reportDocument);
            Android.Net.Uri fileUri = FileProvider.GetUriForFile(
                Context,
                Android.App.Application.Context.PackageName + ".provider",
                file
            );
            Intent intent = new Intent();
            intent.SetAction(Intent.ActionSend);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            // Subject and title carry the same string; the application/pdf type set below limits
            // the chooser to apps that accept that type.
            intent.PutExtra(Intent.ExtraSubject, Context.GetText(Resource.String.REPORTING_MAIL_SUBJECT));
            intent.PutExtra(Intent.ExtraTitle, Context.GetText(Resource.String.REPORTING_MAIL_SUBJECT));
            // LastModified counts milliseconds since 1970; the date is shown in invariant culture
            // format.
            intent.PutExtra(Intent.ExtraText, string.Format(Context.GetText(Resource.String.REPORTING_MAIL_TEXT), DateTimeOffset.FromUnixTimeMilliseconds(file.LastModified()).LocalDateTime.ToString(CultureInfo.InvariantCulture)));
            intent.PutExtra(Intent.ExtraStream, fileUri);
            intent.SetType("application/pdf");
            Context.StartActivity(Intent.CreateChooser(intent, Context.GetText(Resource.String.CHOOSE_APP)));
        }

        private void ViewBtnOnClick(object sender, EventArgs e)
        {
            string reportDocument = MainApplication.Report.ReportDocument;

            if (string.IsNullOrEmpty(reportDocument))
            {
                Alert.Show(Context, Context.GetText(Resource.String.MSG_REPORT_NOT_EXISTS));
                return;
            }

            // GuiHelper builds the intent from the stored document path; the package manager query
            // below then checks for an app before the intent is started.
            Intent target = GuiHelper.PrepareIntentForExternalOpen(Context, reportDocument);

            // Starts the viewer only if an app can handle it; otherwise the tap does nothing.
            if (Context.PackageManager.QueryIntentActivities(target, 0).Count > 0)
            {
                Context.StartActivity(target);
            }
        }

        /// <summary>
        /// Builds the PDF on a worker thread; an empty report is never generated.
        /// </summary>
        private void GenerateBtnOnClick(object sender, EventArgs e)
        {
            Reporting report = MainApplication.Report;
            
            if (report.Items.Count <= 0)
            {
                return;
            }

            MainActivity context = Activity;
            // The loading overlay is hidden at the end of the worker, whether or not a path came
            // back.
            context.ShowLoading(context.GetText(Resource.String.REPORT_GENERATING));

            ThreadPool.QueueUserWorkItem(a =>
            {
                // GenerateReport runs on this worker thread; the path it returns is used only for
                // the Downloads entry below.
                string path = report.GenerateReport();

                // A non-empty path is taken as a finished report and is listed in Downloads as a
                // completed download, visible and with a notification.
                if (!string.IsNullOrEmpty(path))
                {
                    // FileInfo supplies the file name, full path and length that
                    // AddCompletedDownload asks for.
                    FileInfo file = new FileInfo(path);
                    DownloadManager downloadManager = (DownloadManager) context.GetSystemService(Context.DownloadService);

                    // Of the two true flags, the first lets the media scanner index the file and
                    // the last shows a notification for the entry.
                    downloadManager.AddCompletedDownload
                    (
                        file.Name,
                        "Auto-generated report",
                        true,
                        "application/pdf",
                        file.FullName,
                        file.Length,
                        true
                    );
                }

                context.HideLoading();
            });
        }

        #endregion
    }
}
