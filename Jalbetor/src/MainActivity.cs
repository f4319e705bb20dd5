/*
 * Hosts the main screen. It finds the bars, sidebar and page views from the layout and forwards
 * each lifecycle callback to ConfigManager and then ConnectionManager. OnResume decides from the
 * stored license type when the private Resumed event is raised. The Resumed handler set in
 * OnCreate checks permissions and, on first launch, the defaults and the startup dialog. SwitchUI
 * maps AppSettings.Mode and that mode's panel option to a sidebar item and a page, and
 * ChangeLayout moves the sidebar to either edge. Report images, from a picked file or a screen
 * capture, go through AddReportItem to a dialog and then to the reporting sidebar.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Jalbetor.Classes;
using Jalbetor.UI;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Sidebars;
using Jalbetor.Utils;
using CoreLibrary.Utils;
using AppSettings = Jalbetor.Utils.AppSettings;

namespace Jalbetor
{
    public class MainActivity : Activity
    {
        /// <summary>
        /// OnActivityResult acts only on results with this code, an Ok result and non-null data.
        /// </summary>
        public const int REQUEST_SELECT_REPORT_IMAGE = 101;

        /// <summary>
        /// Shows and hides the loading indicator while license checks run off the UI thread.
        /// </summary>
        private Loader _loader;

        private StatusBar _statusBar;
        private TopBar _topBar;
        private SidebarTabs _sidebarTabs;
        private SidebarContent _sidebarContent;
        private PageContent _pageContent;

        /// <summary>
        /// ChangeLayout positions both containers relative to the sidebar views; _mainContainer is
        /// also exposed through View.
        /// </summary>
        private ViewGroup _mainContainer;
        private ViewGroup _pageContainer;
        private ImageView _offlineIcon;

        /// <summary>
        /// Created once in OnCreate and reused for every license prompt. It is not cancelable, and
        /// its Done handler hides it only after a key passes the server check.
        /// </summary>
        private LicenseKeyDialog _licenseDialog;

        /// <summary>
        /// Raised when licensing lets the activity proceed: from OnResume for SW1, for SW2 after
        /// the first-launch check, and from the license dialog after a key is accepted.
        /// </summary>
        private event Action Resumed;

        private ConfigManager _configManager;

        private ConnectionManager _connectionManager;

        public View View => _mainContainer;

        public StatusBar StatusBar => _statusBar;

        public SidebarTabs SidebarTabs => _sidebarTabs;

        public SidebarContent SidebarContent => _sidebarContent;

        public PageContent PageContent => _pageContent;

        public ConfigManager ConfigManager => _configManager;

        public ConnectionManager ConnectionManager => _connectionManager;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.act_main);

            _loader = new Loader();
            _licenseDialog = CreateLicenseDialog();

            _statusBar = FindViewById<StatusBar>(Resource.Id.mainStatusBar);
            _mainContainer = FindViewById<ViewGroup>(Resource.Id.mainContainerMain);
            _pageContainer = FindViewById<ViewGroup>(Resource.Id.mainContainerPage);
            _topBar = FindViewById<TopBar>(Resource.Id.mainTopBar);
            _offlineIcon = FindViewById<ImageView>(Resource.Id.mainOfflineModeIcon);

            _sidebarTabs = FindViewById<SidebarTabs>(Resource.Id.mainSidebarTabs);
            _sidebarContent = FindViewById<SidebarContent>(Resource.Id.mainSidebarContainer);
            _pageContent = FindViewById<PageContent>(Resource.Id.mainPageContainer);

            var fakeStatusBar = FindViewById<View>(Resource.Id.mainFakeStatusBar);
            // FakeBarOnTouch splits touches on this view into six columns to pick a mode.
            fakeStatusBar.Touch += FakeBarOnTouch;

            _pageContent.PageSelected += PageContentOnSelected;
            _sidebarTabs.LongClick += SidebarTabsOnLongClick;

            // Both managers must exist before SwitchUI runs, because SwitchUI may call
            // _connectionManager.SendMeasureState.
            _configManager = new ConfigManager(this);
            _connectionManager = new ConnectionManager(this);

            // The stored handedness is applied first, so the containers are placed before SwitchUI
            // picks their content.
            ChangeLayout(AppSettings.Layout);
            SwitchUI();

            // Counterpart of GuiHelper.Destroy in OnDestroy.
            GuiHelper.Init(this);

            // Each raise re-checks permissions. The default checks and the startup dialog run only
            // while FirstMainLaunch is true, and the flag is cleared after the first raise.
            Resumed += () =>
            {
                AppSettings.CheckAllPermissions(this);

                if (MainApplication.FirstMainLaunch)
                {
                    _configManager.CheckDefaultBscan();
                    _configManager.CheckDefaultCrack();
                    _configManager.CheckDefaultMap();

                    CreateStartupDialog().Show();
                }

                MainApplication.FirstMainLaunch = false;
            };
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == REQUEST_SELECT_REPORT_IMAGE && resultCode == Result.Ok && data != null)
            {
                var selected = data.Data;
                // Opening and decoding run on a pool thread so a large image does not block the
                // UI. AddReportItem then posts its dialog back to the UI thread.
                ThreadPool.QueueUserWorkItem(a =>
                {
                    var descriptor = ContentResolver.OpenFileDescriptor(selected, "r");
                    var reportImg = BitmapFactory.DecodeFileDescriptor(descriptor.FileDescriptor);
                    descriptor.Close();
                    // Content that does not decode as a bitmap gives null and is dropped without a
                    // message.
                    if (reportImg == null)
                    {
                        return;
                    }

                    // The number follows the report size: with 3 items, the suggested title is
                    // "loaded_image 4".
                    var suggestedTitle = $"loaded_image {MainApplication.Report.Items.Count + 1}";

                    AddReportItem(reportImg, suggestedTitle);
                });
            }
        }

        protected override void OnStart()
        {
            // Each lifecycle override notifies the config manager first and then the connection
            // manager.
            _configManager.OnActivityStart();
            _connectionManager.OnActivityStart();
            base.OnStart();
        }

        protected override void OnStop()
        {
            _configManager.OnActivityStop();
            _connectionManager.OnActivityStop();
            base.OnStop();
        }

        protected override void OnResume()
        {
            _configManager.OnActivityResume();
            _connectionManager.OnActivityResume();

            // SW1 proceeds at once. SW2 is checked online only while FirstMainLaunch is true. None
            // shows the key dialog, and any other value raises nothing.
            switch (AppSettings.LicenseType)
            {
                case LicenseType.SW1:
                    Resumed?.Invoke();
                    break;
                case LicenseType.SW2:
                    if (MainApplication.FirstMainLaunch)
                    {
                        ShowLoading(GetText(Resource.String.dialog_loading_license));

                        ThreadPool.QueueUserWorkItem(a =>
                        {
                            // CheckKey runs on a pool thread. Its result is handled through
                            // RunOnUiThread because the loader and the dialog are UI.
                            var response = License.CheckKey(AppSettings.LicenseKey);

                            RunOnUiThread(() =>
                            {
                                HideLoading();

                                // A rejected stored key reopens the dialog, filled with that key
                                // and showing the error. Resumed then waits for a key accepted in
                                // the dialog's Done handler.
                                if (!response.IsOk)
                                {
                                    _licenseDialog.SetError(License.GetErrorMessage(this, response.Error));
                                    _licenseDialog.Show(AppSettings.LicenseKey);
                                    return;
                                }

                                // ExpiredAt is formatted with the current culture's short date
                                // pattern "d".
                                AppSettings.LicenseDate = response.ExpiredAt.ToString("d");
                                Resumed?.Invoke();
                            });
                        });
                    }
                    else
                    {
                        Resumed?.Invoke();
                    }
                    break;
                case LicenseType.None:
                    // The dialog appears at once. The background probe only adds an error when
                    // License.IsAvailable returns false.
                    _licenseDialog.Show(AppSettings.LicenseKey);

                    ThreadPool.QueueUserWorkItem(a =>
                    {
                        if (!License.IsAvailable())
                        {
                            // A second probe of a public site picks the message: ServerUnavailable
                            // if that site is reachable, NoInternet otherwise.
                            var hasInternet = License.IsAvailable("https://google.com");
                            RunOnUiThread(() =>
                            {
                                _licenseDialog.SetError(License.GetErrorMessage(this, hasInternet ? License.ErrorCode.ServerUnavailable : License.ErrorCode.NoInternet));
                            });
                        }
                    });
                    break;
            }

            base.OnResume();
        }

        protected override void OnPause()
        {
            _configManager.OnActivityPause();
            _connectionManager.OnActivityPause();
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            GuiHelper.Destroy();
            base.OnDestroy();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Only request code 0 is handled. One denied permission shows a toast and closes the
            // activity.
            if (requestCode == 0)
            {
                // An empty grantResults array passes this loop and continues as if all were
                // granted.
                foreach (var result in grantResults)
                {
                    if (result == Permission.Denied)
                    {
                        Toast.MakeText(this, Resource.String.splash_permission_error, ToastLength.Long)
                            .Show();
                        Finish();
                        return;
                    }
                }

                // Once permissions are granted, the defaults are re-checked and each list sidebar
                // reloads.
                _configManager.CheckDefaultBscan();
                _configManager.CheckDefaultCrack();
                _configManager.CheckDefaultMap();
                ((CrackListSidebar) SidebarContent.GetContent(SidebarContentType.CrackList)).RefreshList();
                ((BscanListSidebar) SidebarContent.GetContent(SidebarContentType.BscanList)).RefreshList();
                ((MapListSidebar) SidebarContent.GetContent(SidebarContentType.MapList)).RefreshList();
                // The report is reset before the reporting sidebar refreshes, so the refreshed
                // list is built after the reset.
                MainApplication.Report.Reset();
                ((ReportingSidebar) SidebarContent.GetContent(SidebarContentType.Reporting)).RefreshList();
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public void ShowLoading(string message = null)
        {
            _loader.ShowLoading(SupportFragmentManager, message);
        }

        public void HideLoading()
        {
            _loader.HideLoading();
        }

        public void ChangeLayout(ConfigLayout layout)
        {
            // New RelativeLayout params keep each view's width and height but none of its earlier
            // rules. A switch of handedness therefore cannot leave both AlignParentLeft and
            // AlignParentRight set.
            var tabsLayout = new RelativeLayout.LayoutParams(_sidebarTabs.LayoutParameters.Width, _sidebarTabs.LayoutParameters.Height);
            var sidebarLayout = new RelativeLayout.LayoutParams(_sidebarContent.LayoutParameters.Width, _sidebarContent.LayoutParameters.Height);
            // The sidebar margin is forced negative: a bottom margin of 8 or -8 both become -8.
            // That value is reused for the top margin and for the outer side margin below.
            sidebarLayout.BottomMargin = -Math.Abs(((RelativeLayout.LayoutParams)_sidebarContent.LayoutParameters).BottomMargin);
            sidebarLayout.TopMargin = sidebarLayout.BottomMargin;
            var mainContainerLayout = new RelativeLayout.LayoutParams(_mainContainer.LayoutParameters.Width, _mainContainer.LayoutParameters.Height);
            var pageContainerLayout = new RelativeLayout.LayoutParams(_pageContainer.LayoutParameters.Width, _pageContainer.LayoutParameters.Height);

            // Any layout value other than these two leaves all four views with no positioning
            // rules.
            switch (layout)
            {
                case ConfigLayout.RightHanded:
                    tabsLayout.AddRule(LayoutRules.AlignParentRight);
                    sidebarLayout.AddRule(LayoutRules.AlignParentRight);
                    sidebarLayout.RightMargin = sidebarLayout.BottomMargin;
                    mainContainerLayout.AddRule(LayoutRules.LeftOf, Resource.Id.mainSidebarTabs);
                    pageContainerLayout.AddRule(LayoutRules.LeftOf, Resource.Id.mainSidebarContainer);
                    break;
                case ConfigLayout.LeftHanded:
                    tabsLayout.AddRule(LayoutRules.AlignParentLeft);
                    sidebarLayout.AddRule(LayoutRules.AlignParentLeft);
                    sidebarLayout.LeftMargin = sidebarLayout.BottomMargin;
                    mainContainerLayout.AddRule(LayoutRules.RightOf, Resource.Id.mainSidebarTabs);
                    pageContainerLayout.AddRule(LayoutRules.RightOf, Resource.Id.mainSidebarContainer);
                    break;
            }

            _sidebarTabs.LayoutParameters = tabsLayout;
            _sidebarContent.LayoutParameters = sidebarLayout;
            _mainContainer.LayoutParameters = mainContainerLayout;
            _pageContainer.LayoutParameters = pageContainerLayout;

            // The tabs are told about the change only after all four views have their new params.
            _sidebarTabs.OnLayoutChanged(layout);
        }

        /// <summary>
        /// Returns (page changed, sidebar changed), each compared with the item current before the
        /// call. For example, a switch from Bscan to Setup mode gives Item1 true when the page
        /// moves from Bscan to Connection.
        /// </summary>
        public Tuple<bool, bool> SwitchUI()
        {
            var sidebarLast = _sidebarContent.CurrentItem;
            var pageLast = _pageContent.CurrentItem;
            var config = MainApplication.ConfigUI;
            var mode = AppSettings.Mode;

            // First switch: the sidebar item comes from the panel option stored for the current
            // mode. An unlisted option or mode hides the sidebar.
            switch (mode)
            {
                case ModeOption.Map:
                    switch (config.MapPanel)
                    {
                        case MapPanelOption.Map:
                            _sidebarContent.Show(SidebarContentType.Map);
                            break;
                        case MapPanelOption.List:
                            _sidebarContent.Show(SidebarContentType.MapList);
                            break;
                        case MapPanelOption.BscanConfig:
                            _sidebarContent.Show(SidebarContentType.BscanConfig);
                            break;
                        case MapPanelOption.ViewConfig:
                            _sidebarContent.Show(SidebarContentType.ViewConfig);
                            break;
                        case MapPanelOption.Reporting:
                            _sidebarContent.Show(SidebarContentType.Reporting);
                            break;
                        default:
                            _sidebarContent.Hide();
                            break;
                    }
                    break;
                case ModeOption.Bscan:
                    switch (config.BscanPanel)
                    {
                        case BscanPanelOption.List:
                            _sidebarContent.Show(SidebarContentType.BscanList);
                            break;
                        case BscanPanelOption.BscanConfig:
                            _sidebarContent.Show(SidebarContentType.BscanConfig);
                            break;
                        case BscanPanelOption.ViewConfig:
                            _sidebarContent.Show(SidebarContentType.ViewConfig);
                            break;
                        case BscanPanelOption.AmplitudeMeasuring:
                            _sidebarContent.Show(SidebarContentType.AmplitudeMeasuring);
                            break;
                        case BscanPanelOption.Reporting:
                            _sidebarContent.Show(SidebarContentType.Reporting);
                            break;
                        default:
                            _sidebarContent.Hide();
                            break;
                    }
                    break;
                case ModeOption.Crack:
                    switch (config.CrackPanel)
                    {
                        case CrackPanelOption.List:
                            _sidebarContent.Show(SidebarContentType.CrackList);
                            break;
                        case CrackPanelOption.BscanConfig:
                            _sidebarContent.Show(SidebarContentType.BscanConfig);
                            break;
                        case CrackPanelOption.ViewConfig:
                            _sidebarContent.Show(SidebarContentType.ViewConfig);
                            break;
                        case CrackPanelOption.Reporting:
                            _sidebarContent.Show(SidebarContentType.Reporting);
                            break;
                        default:
                            _sidebarContent.Hide();
                            break;
                    }
                    break;
                case ModeOption.Ascan:
                    switch (config.AscanPanel)
                    {
                        case AscanPanelOption.AscanConfig:
                            _sidebarContent.Show(SidebarContentType.AscanConfig);
                            break;
                        case AscanPanelOption.Reporting:
                            _sidebarContent.Show(SidebarContentType.Reporting);
                            break;
                        default:
                            _sidebarContent.Hide();
                            break;
                    }
                    break;
                case ModeOption.Setup:
                    if (config.SetupPanel == SetupPanelOption.System)
                    {
                        _sidebarContent.Show(SidebarContentType.SystemConfig);
                    }
                    else
                    {
                        _sidebarContent.Hide();
                    }
                    break;
                default:
                    _sidebarContent.Hide();
                    break;
            }

            // Second switch: the page. Setup shows Connection and Ascan shows Ascan. Map, Bscan
            // and Crack show Volume when their current item's projection is Volume, otherwise
            // Bscan.
            switch (mode)
            {
                case ModeOption.Setup:
                    _pageContent.Select(PageContentType.Connection);
                    break;
                case ModeOption.Ascan:
                    _pageContent.Select(PageContentType.Ascan);
                    break;
                case ModeOption.Map:
                    // CurrentMap and its Config are dereferenced here, so they must be set before
                    // SwitchUI runs in Map mode; the same holds for CurrentBscan and CurrentCrack
                    // below.
                    if (MainApplication.CurrentMap.Config.ProjectionType == ConfigProjectionView.Volume)
                    {
                        _pageContent.Select(PageContentType.Volume);
                        break;
                    }
                    _pageContent.Select(PageContentType.Bscan);
                    break;
                case ModeOption.Bscan:
                    if (MainApplication.CurrentBscan.Config.ProjectionType == ConfigProjectionView.Volume)
                    {
                        _pageContent.Select(PageContentType.Volume);
                        break;
                    }
                    _pageContent.Select(PageContentType.Bscan);
                    break;
                case ModeOption.Crack:
                    if (MainApplication.CurrentCrack.Config.ProjectionType == ConfigProjectionView.Volume)
                    {
                        _pageContent.Select(PageContentType.Volume);
                        break;
                    }
                    _pageContent.Select(PageContentType.Bscan);
                    break;
                default:
                    _pageContent.Select(PageContentType.Bscan);
                    break;
            }

            // This runs after the page is selected because the icon depends on the new current
            // page.
            CheckOfflineModeUI();

            // The measure state is sent only when the page actually changed.
            if (_pageContent.CurrentItem != pageLast)
            {
                _connectionManager.SendMeasureState();
            }

            return new Tuple<bool, bool>(_pageContent.CurrentItem != pageLast, _sidebarContent.CurrentItem != sidebarLast);
        }

        public void CheckOfflineModeUI()
        {
            // The icon shows only in offline mode on the Bscan or Volume page. Offline on the
            // Ascan page, for example, it is Gone.
            _offlineIcon.Visibility = MainApplication.OfflineMode && (_pageContent.CurrentItem == PageContentType.Bscan || _pageContent.CurrentItem == PageContentType.Volume) ? ViewStates.Visible : ViewStates.Gone;
        }

        public void ActivateSidebar(bool enabled)
        {
            // The tab strip and the sidebar content are always enabled or disabled together.
            _sidebarContent.Enabled = _sidebarTabs.Enabled = enabled;
        }

        private LicenseKeyDialog CreateLicenseDialog()
        {
            var builder = new LicenseKeyDialog.Builder(this);
            builder.SetCancelable(false);
            var dialog = builder.Create();

            dialog.Done += text =>
            {
                // The key is checked locally first. Empty input gives a "required" toast, and any
                // length other than 16 gives an "invalid" toast. Neither reaches the server, and
                // the dialog stays open.
                if (string.IsNullOrEmpty(text))
                {
                    Toast.MakeText(this, Resource.String.license_key_required, ToastLength.Long)
                        .Show();
                    return;
                }

                if (text.Length != 16)
                {
                    Toast.MakeText(this, Resource.String.license_invalid_key, ToastLength.Long)
                        .Show();
                    return;
                }

                ShowLoading(GetText(Resource.String.dialog_loading_license));

                // The server check runs on a pool thread. The loader stays up until the result is
                // posted back.
                ThreadPool.QueueUserWorkItem(a =>
                {
                    var response = License.CheckKey(text);

                    RunOnUiThread(() =>
                    {
                        HideLoading();

                        // On rejection the dialog stays open with the error, and no settings are
                        // written.
                        if (!response.IsOk)
                        {
                            dialog.SetError(License.GetErrorMessage(this, response.Error));
                            return;
                        }

                        // Key, type and expiry date are stored only after a successful check. The
                        // dialog is hidden before Resumed runs the startup steps.
                        AppSettings.LicenseKey = text;
                        AppSettings.LicenseType = response.Type;
                        AppSettings.LicenseDate = response.ExpiredAt.ToString("d");

                        dialog.Hide();
                        Resumed?.Invoke();
                    });
                });
            };
            return dialog;
        }

        private StartupDialog CreateStartupDialog()
        {
            var builder = new StartupDialog.Builder(this);
            builder
                .SetAdvanced(true)
                .SetLicenseType(AppSettings.LicenseType, AppSettings.LicenseDate)
                .SetCancelable(true);
            var dialog = builder.Create();
            // Checks for a newer version in the background while the dialog is open. An empty
            // result means nothing to report.
            ThreadPool.QueueUserWorkItem(a =>
            {
                var newVersion = License.CheckVersion();
                if (string.IsNullOrEmpty(newVersion))
                {
                    return;
                }

                var currentVersion = AppSettings.GetCurrentVersion(this);

                RunOnUiThread(() =>
                {
                    // The update notice is applied only if CompareVersion returns true and the
                    // dialog is still showing. The sidebar tabs are told about the version as
                    // well.
                    if (License.CompareVersion(newVersion, currentVersion) && dialog.IsShowing)
                    {
                        dialog.SetUpdateFound(newVersion);
                        _sidebarTabs.OnNewVersionAppeared(newVersion);
                    }
                });
            });

            return dialog;
        }

        private void AddReportItem(Bitmap itemImage, string itemTitle)
        {
            // Callable from any thread, since it posts to the UI thread. With AutohideOnDone
            // false, the dialog stays open until Done brings a title that is not empty after
            // trimming.
            RunOnUiThread(() =>
            {
                var reportDialog = new ReportKeyboard(this)
                {
                    AutohideOnDone = false
                };
                reportDialog.Done += (title, text) =>
                {
                    title = title.Trim();
                    text = text.Trim();

                    if (string.IsNullOrEmpty(title))
                    {
                        Toast.MakeText(this, Resource.String.NAME_MISSING, ToastLength.Long)
                            .Show();
                        return;
                    }

                    // The item is added on a pool thread. The bitmap is recycled and disposed
                    // after OnAddItem returns, so nothing may use it afterwards.
                    ThreadPool.QueueUserWorkItem(a =>
                    {
                        ((ReportingSidebar)_sidebarContent.GetContent(SidebarContentType.Reporting))
                            .OnAddItem(itemImage, title, text);
                        itemImage.Recycle();
                        itemImage.Dispose();
                    });

                    // The dialog is hidden right after the add is queued, without waiting for it
                    // to finish.
                    reportDialog.Hide();
                };
                reportDialog.Show(itemImage, itemTitle, "");
            });
        }

        private void PageContentOnSelected(PageContentType key)
        {
            // Shows the page's top bar content and adjusts the top margins.
            var page = _pageContent.GetContent(key);
            _topBar.Show(page.TopBarContent);
            var sidebarLayout = ((RelativeLayout.LayoutParams)_sidebarContent.LayoutParameters);
            var pageLayout = ((RelativeLayout.LayoutParams)_pageContainer.LayoutParameters);

            // Without top bar content, the sidebar and page top margins take the sidebar's
            // negative bottom margin set in ChangeLayout. With content, both top margins are 0.
            if (page.TopBarContent == null)
            {
                sidebarLayout.TopMargin = pageLayout.TopMargin = sidebarLayout.BottomMargin;
            }
            else
            {
                sidebarLayout.TopMargin = pageLayout.TopMargin = 0;
            }

            Log.Debug($"Page selected: { page.Class.SimpleName }");
        }

        private void SidebarTabsOnLongClick(object sender, View.LongClickEventArgs e)
        {
            // A long press on the tabs turns a screen capture into a report item, but only in
            // developer mode and outside Setup mode.
            if (!CoreLibrary.AppSettings.IsDeveloperEnabled)
            {
                return;
            }

            if (AppSettings.Mode == ModeOption.Setup)
            {
                return;
            }

            // OnScreenCaptureReady unsubscribes on its first call, so each subscription handles a
            // single capture.
            ScreenCaptureReady += OnScreenCaptureReady;
            CaptureScreen();
        }

        private void OnScreenCaptureReady(Bitmap bitmap)
        {
            ScreenCaptureReady -= OnScreenCaptureReady;

            if (bitmap == null)
            {
                return;
            }

            // The title is a mode prefix plus the next report index. Map mode with cursor 12,5 and
            // 2 items gives "map[12x5] 3". A mode without a case leaves only a space and the
            // number.
            var suggestedTitle = "";
            switch (AppSettings.Mode)
            {
                case ModeOption.Ascan:
                    suggestedTitle = "ascan";
                    break;
                case ModeOption.Bscan:
                    suggestedTitle = "bscan";
                    break;
                case ModeOption.Crack:
                    suggestedTitle = "c-det";
                    break;
                case ModeOption.Map:
                    var map = MainApplication.CurrentMap;
                    suggestedTitle = $"map[{map.CursorX}x{map.CursorY}]";
                    break;
            }
            suggestedTitle += " " + (MainApplication.Report.Items.Count + 1);

            AddReportItem(bitmap, suggestedTitle);
        }

        private void FakeBarOnTouch(object sender, View.TouchEventArgs e)
        {
            var selectedTab = -1;

            var motionEvent = e.Event;
            // Only Down events are handled, and nothing marks the event as handled.
            if (motionEvent.Action == MotionEventActions.Down)
            {
                // The width is split into six equal columns. At width 1200 each column is 200, so
                // a touch at x=650 gives column 3 (Ascan). Column 4 maps to nothing, and a touch
                // at the far right edge gives 6, also unmapped.
                float widthPart = ((View) sender).Width / 6f;
                int posClicked = (int) (motionEvent.GetX() / widthPart);

                //Hardcoded calcs since it's more user-friendly(imo)

                if (MainApplication.ConfigConnection.Type == ConfigConnectionType.Single)
                {
                    switch (posClicked)
                    {
                        case 0:
                            selectedTab = (int)ModeOption.Map;
                            break;
                        case 1:
                            selectedTab = (int)ModeOption.Bscan;
                            break;
                        case 2:
                            selectedTab = (int)ModeOption.Crack;
                            break;
                        case 3:
                            selectedTab = (int)ModeOption.Ascan;
                            break;
                        case 5:
                            selectedTab = (int)ModeOption.Setup;
                            break;
                    }
                    
                }
                else
                {
                    // Without a single unit, only the A-scan and Setup columns respond.
                    switch (posClicked)
                    {
                        case 3:
                            selectedTab = (int)ModeOption.Ascan;
                            break;
                        case 5:
                            selectedTab = (int)ModeOption.Setup;
                            break;
                    }
                }

                // A hit vibrates and selects the mode through the status bar, not through SwitchUI
                // directly.
                if (selectedTab != -1)
                {
                    GuiHelper.Vibrate(this);
                    _statusBar.SelectMode((ModeOption) selectedTab);
                }
            }
        }
    }
}
