/*
 * Builds a sidebar with one tab strip for each mode (Ascan, Bscan, Crack, Map, Setup) and shows
 * only the strip that matches AppSettings.Mode. All five strips are built once in the constructor
 * and then swapped in and out of the item container. Each strip is a TabsCheckableLayout with the
 * id toolbarRoot. A user's tab check goes to a handler that maps the button id to a panel option
 * and forwards it to Activity.ConfigManager. Panel changes coming from outside arrive through the
 * On*PanelChanged methods, which re-check the matching button with the handler detached. A
 * full-size overlay blocks the strips while the view is disabled, and the Setup strip's version
 * button downloads an update package, checks its signature, and hands it off to be opened.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Widget;
using CoreLibrary;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;
using AppSettings = Jalbetor.Utils.AppSettings;

namespace Jalbetor.UI {
    public class SidebarTabs : RelativeLayout {
		#region Variables

		/// <summary>
		/// Transparent-to-layout cover view added over everything else. It is Gone while enabled
		/// and Visible while disabled, so it takes the touches meant for the tabs beneath it.
		/// </summary>
		private View _overlay;
        private ViewGroup _container;
        /// <summary>
        /// Prebuilt strips, one per mode; EnsureLayout places one of them in _container at a time,
        /// and the others stay alive so their check state and handlers persist across mode
        /// switches.
        /// </summary>
        private ViewGroup _layoutAscan;
        private ViewGroup _layoutBscan;
        private ViewGroup _layoutCrack;
        private ViewGroup _layoutMap;
        private ViewGroup _layoutSetup;
        /// <summary>
        /// Version offered for update; null or empty means no update is offered, and it also drives
        /// the Setup strip's version button visibility.
        /// </summary>
        private string _version;

		#endregion




		#region 全局常用属性

		public MainActivity Activity
        {
            get { return (MainActivity)Context; }
        }

        /// <summary>
        /// Keeps the overlay in step with the enabled flag; the setter reads _overlay, so it relies
        /// on InitLayout having created it.
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                _overlay.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
                base.Enabled = value;
            }
        }

		#endregion Properties




		#region Constructors

		/// <summary>
		/// InitLayout must run before InitWidget, because InitWidget configures the _overlay that
		/// InitLayout creates.
		/// </summary>
		public SidebarTabs(Context context) : base(context)
        {
            InitLayout();
            InitWidget();
        }

        public SidebarTabs(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitLayout();
            InitWidget();
        }

		#endregion Constructors




		#region 初始化

		protected void InitLayout()
        {
            // Inflating into this view attaches the layout's children, so itemContainer can be
            // found right after.
            Inflate(Context, Resource.Layout.sidebar_tabs, this);

            _container = FindViewById<RelativeLayout>(Resource.Id.itemContainer);

            // All five strips are created here, before EnsureLayout chooses one, and each reads
            // its starting checked tab from MainApplication.ConfigUI.
            _layoutAscan = InflateLayout_Ascan();
            _layoutBscan = InflateLayout_Bscan();
            _layoutCrack = InflateLayout_Crack();
            _layoutMap = InflateLayout_Map();
            _layoutSetup = InflateLayout_Setup();

            EnsureLayout();

            // Added after the layout's children so it lies on top of them and covers the whole
            // sidebar.
            _overlay = new View(Context);
            AddView(_overlay, new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        protected void InitWidget()
        {
            // Clickable and Focusable let the visible overlay take touches and focus instead of
            // passing them through to the tabs below.
            _overlay.Clickable = true;
            _overlay.Focusable = true;
            _overlay.SetBackgroundResource(Resource.Color.sidebar_overlay);
            _overlay.Visibility = Enabled ? ViewStates.Gone : ViewStates.Visible;
        }

		#endregion Init




		#region 事件響應
		/// <summary>
		/// Re-checks a remembered update version when the activity resumes: if
		/// License.CompareVersion returns false against the current version from AppSettings, the
		/// version is cleared and the update button is hidden.
		/// </summary>
		public void OnActivityResume()
        {
            var version = _version;
            if (!string.IsNullOrEmpty(version))
            {
                var activeVersion = AppSettings.GetCurrentVersion(Context);
                if (!License.CompareVersion(version, activeVersion))
                    version = null;
            }
            OnNewVersionAppeared(version);
        }

        public void OnActivityPause()
        {
        }

        public void OnLayoutChanged(ConfigLayout layout)
        {
        }

        /// <summary>
        /// Shows or hides the developer-only buttons: the scheme button in the Ascan, Bscan, Crack
        /// and Map strips, plus the amplitude button in the Bscan strip. The Setup strip has no
        /// such buttons.
        /// </summary>
        public void OnDeveloperModeChanged(bool enabled)
        {
            var visibility = enabled ? ViewStates.Visible : ViewStates.Gone;
            _layoutBscan.FindViewById<SingleIconButton>(Resource.Id.sidebar_config_scheme).Visibility = visibility;
            _layoutMap.FindViewById<SingleIconButton>(Resource.Id.sidebar_config_scheme).Visibility = visibility;
            _layoutCrack.FindViewById<SingleIconButton>(Resource.Id.sidebar_config_scheme).Visibility = visibility;
            _layoutAscan.FindViewById<SingleIconButton>(Resource.Id.sidebar_config_scheme).Visibility = visibility;
            _layoutBscan.FindViewById<SingleIconButton>(Resource.Id.sidebar_amplitude).Visibility = visibility;
        }

        /// <summary>
        /// Stores the version, whether it is null or not, and sets the Setup strip's version button
        /// accordingly; VersionBtnOnClick later uses this stored value for the file path and URL.
        /// </summary>
        public void OnNewVersionAppeared(string version)
        {
            _version = version;
            var visibility = string.IsNullOrEmpty(_version) ? ViewStates.Gone : ViewStates.Visible;
            _layoutSetup.FindViewById<SingleIconButton>(Resource.Id.sidebar_version).Visibility = visibility;
        }

        /// <summary>
        /// Rebuilds the container from AppSettings.Mode rather than from the passed value.
        /// </summary>
        public void OnModeChanged(ModeOption value)
        {
            EnsureLayout();
        }

        /// <summary>
        /// The handler is detached around Check so any CheckedChanged raised by this programmatic
        /// check does not call ConfigManager back with the same change. The same pattern is used in
        /// the four methods below.
        /// </summary>
        public void OnSetupPanelChanged(SetupPanelOption value)
        {
            var panel = _layoutSetup.FindViewById<TabsCheckableLayout>(Resource.Id.toolbarRoot);
            panel.CheckedChanged -= SetupPanelButtonOnCheckedChanged;
            panel.Check(GetSetupPanelId(value));
            panel.CheckedChanged += SetupPanelButtonOnCheckedChanged;
        }

        public void OnAscanPanelChanged(AscanPanelOption value)
        {
            var panel = _layoutAscan.FindViewById<TabsCheckableLayout>(Resource.Id.toolbarRoot);
            panel.CheckedChanged -= AscanPanelButtonOnCheckedChanged;
            panel.Check(GetAscanPanelId(value));
            panel.CheckedChanged += AscanPanelButtonOnCheckedChanged;
        }

        public void OnBscanPanelChanged(BscanPanelOption value)
        {
            var panel = _layoutBscan.FindViewById<TabsCheckableLayout>(Resource.Id.toolbarRoot);
            panel.CheckedChanged -= BscanPanelButtonOnCheckedChanged;
            panel.Check(GetBscanPanelId(value));
            panel.CheckedChanged += BscanPanelButtonOnCheckedChanged;
        }

        public void OnCrackPanelChanged(CrackPanelOption value)
        {
            var panel = _layoutCrack.FindViewById<TabsCheckableLayout>(Resource.Id.toolbarRoot);
            panel.CheckedChanged -= CrackPanelButtonOnCheckedChanged;
            panel.Check(GetCrackPanelId(value));
            panel.CheckedChanged += CrackPanelButtonOnCheckedChanged;
        }

        public void OnMapPanelChanged(MapPanelOption value)
        {
            var panel = _layoutMap.FindViewById<TabsCheckableLayout>(Resource.Id.toolbarRoot);
            panel.CheckedChanged -= MapPanelButtonOnCheckedChanged;
            panel.Check(GetMapPanelId(value));
            panel.CheckedChanged += MapPanelButtonOnCheckedChanged;
        }

        public void OnBscanListCountChanged(int count)
        {
        }

        public void OnCrackListCountChanged(int count)
        {
        }

        public void OnMapListCountChanged(int count)
        {
        }

        public void OnOfflineDisabled()
        {
        }

        public void OnOfflineEnabled()
        {
        }
		#endregion 事件響應




		#region 核心布局
		/// <summary>
		/// A view can have only one parent, and the strips are reused, so the container must be
		/// emptied before a strip, even the one already shown, is added again.
		/// </summary>
		public void SetLayout(ViewGroup block)
        {
            ClearLayouts();
            _container.AddView(block, new RelativeLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public void ClearLayouts()
        {
            if (_container.ChildCount > 0)
                _container.RemoveAllViews();
        }

        /// <summary>
        /// Maps the current mode to its prebuilt strip; a mode outside these five cases leaves the
        /// container as it is.
        /// </summary>
        protected void EnsureLayout()
        {
            var mode = AppSettings.Mode;
            switch (mode)
            {
                case ModeOption.Ascan:
                    SetLayout(_layoutAscan);
                    break;
                case ModeOption.Bscan:
                    SetLayout(_layoutBscan);
                    break;
                case ModeOption.Crack:
                    SetLayout(_layoutCrack);
                    break;
                case ModeOption.Map:
                    SetLayout(_layoutMap);
                    break;
                case ModeOption.Setup:
                    SetLayout(_layoutSetup);
                    break;
            }
        }




		/// <summary>
		/// The Setup strip has a tab area filling the strip and a footer pinned to the bottom with
		/// the version button; the footer is added second, so it lies above the tab area where they
		/// overlap.
		/// </summary>
		private ViewGroup InflateLayout_Setup()
        {
            // 根节点
            ViewGroup result = new RelativeLayout(Context);

            // 中间区域
            int currentPanelId = GetSetupPanelId(MainApplication.ConfigUI.SetupPanel);
            var container = new TabsCheckableLayout(Context, currentPanelId);
            container.Id = Resource.Id.toolbarRoot;
            // AllowUncheck is false here, unlike the other strips, so the single system tab cannot
            // be cleared by tapping it again.
            container.AllowUncheck = false;
            container.CheckedChanged += SetupPanelButtonOnCheckedChanged;
            var containerLayout = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            containerLayout.AddRule(LayoutRules.AlignParentTop);
            {
                // 系统设置
                var button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_system;
                button.SetIcon(Resource.Drawable.icon_setup);
                container.AddView(button);
            }
            result.AddView(container, containerLayout);

            // 底部区域
            var footer = new TabsLayout(Context);
            var footerLayout = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            footerLayout.AddRule(LayoutRules.AlignParentBottom);
            {
                // 版本升级
                var button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_version;
                button.SetIcon(Resource.Drawable.icon_update);
                // During construction _version is still null, so the button starts Gone until
                // OnNewVersionAppeared supplies a version.
                button.Visibility = string.IsNullOrEmpty(_version) ? ViewStates.Gone : ViewStates.Visible;
                button.Click += VersionBtnOnClick;
                footer.AddView(button);
            }
            result.AddView(footer, footerLayout);

            return result;
        }




		/// <summary>
		/// The Ascan strip has only a tab column: a config tab that reuses the sidebar_config_bscan
		/// id, a developer-only scheme tab, and a trailing spacer.
		/// </summary>
		private ViewGroup InflateLayout_Ascan()
        {
            // 根节点
            ViewGroup result = new RelativeLayout(Context);

            // 中间区域
            int currentPanelId = GetAscanPanelId(MainApplication.ConfigUI.AscanPanel);
            var container = new TabsCheckableLayout(Context, currentPanelId);
            container.Id = Resource.Id.toolbarRoot;
            container.AllowUncheck = true;
            container.CheckedChanged += AscanPanelButtonOnCheckedChanged;
            {
                var button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_config_bscan;
                button.SetIcon(Resource.Drawable.icon_schedule);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_config_scheme;
                button.SetIcon(Resource.Drawable.icon_chip);
                button.Visibility = CoreLibrary.AppSettings.IsDeveloperEnabled ? ViewStates.Visible : ViewStates.Gone;
                container.AddView(button);

                // Spacer with weight 1 that takes up the space left below the buttons.
                container.AddView(new View(Context), new LinearLayout.LayoutParams(
                    LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                { Weight = 1f });
            }
            result.AddView(container, new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));

            return result;
        }

        /// <summary>
        /// The Bscan strip has five tabs, with the amplitude and scheme tabs shown only in
        /// developer mode. It also gets an empty TabsLayout pinned to the bottom.
        /// </summary>
        private ViewGroup InflateLayout_Bscan()
        {
            // 根节点
            ViewGroup result = new RelativeLayout(Context);

            // 中间区域
            int currentPanelId = GetBscanPanelId(MainApplication.ConfigUI.BscanPanel);
            var container = new TabsCheckableLayout(Context, currentPanelId);
            container.Id = Resource.Id.toolbarRoot;
            container.AllowUncheck = true;
            container.CheckedChanged += BscanPanelButtonOnCheckedChanged;
            var containerLayout = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            containerLayout.AddRule(LayoutRules.AlignParentTop);
            {
                var button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_view;
                button.SetIcon(Resource.Drawable.icon_view);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_measuring;
                button.SetIcon(Resource.Drawable.icon_ruler);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_config_bscan;
                button.SetIcon(Resource.Drawable.icon_schedule);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_amplitude;
                button.SetIcon(Resource.Drawable.icon_chart);
                button.Visibility = CoreLibrary.AppSettings.IsDeveloperEnabled ? ViewStates.Visible : ViewStates.Gone;
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_config_scheme;
                button.SetIcon(Resource.Drawable.icon_chip);
                button.Visibility = CoreLibrary.AppSettings.IsDeveloperEnabled ? ViewStates.Visible : ViewStates.Gone;
                container.AddView(button);
            }
            result.AddView(container, containerLayout);

            // 底部区域
            var list = new TabsLayout(Context);
            var listLayout = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            listLayout.AddRule(LayoutRules.AlignParentBottom);
            result.AddView(list, listLayout);

            return result;
        }

        /// <summary>
        /// Same shape as the Bscan strip but without the amplitude tab; the bottom TabsLayout is
        /// empty as well.
        /// </summary>
        private ViewGroup InflateLayout_Crack()
        {
            // 根节点
            ViewGroup result = new RelativeLayout(Context);

            // 中间区域
            int currentPanelId = GetCrackPanelId(MainApplication.ConfigUI.CrackPanel);
            var container = new TabsCheckableLayout(Context, currentPanelId);
            container.Id = Resource.Id.toolbarRoot;
            container.AllowUncheck = true;
            container.CheckedChanged += CrackPanelButtonOnCheckedChanged;

            var containerLayout = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            containerLayout.AddRule(LayoutRules.AlignParentTop);
            {
                var button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_view;
                button.SetIcon(Resource.Drawable.icon_view);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_measuring;
                button.SetIcon(Resource.Drawable.icon_ruler);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_config_bscan;
                button.SetIcon(Resource.Drawable.icon_schedule);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_config_scheme;
                button.SetIcon(Resource.Drawable.icon_chip);
                button.Visibility = CoreLibrary.AppSettings.IsDeveloperEnabled ? ViewStates.Visible : ViewStates.Gone;
                container.AddView(button);
            }
            result.AddView(container, containerLayout);

            // 底部区域
            var list = new TabsLayout(Context);
            var listLayout = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            listLayout.AddRule(LayoutRules.AlignParentBottom);
            result.AddView(list, listLayout);

            return result;
        }

        /// <summary>
        /// Adds a map tab to the Bscan-style set; ids are shared across strips, so each strip's
        /// handler decides what a given id means there.
        /// </summary>
        private ViewGroup InflateLayout_Map()
        {
            // 根节点
            ViewGroup result = new RelativeLayout(Context);

            // 中间区域
            int currentPanelId = GetMapPanelId(MainApplication.ConfigUI.MapPanel);
            var container = new TabsCheckableLayout(Context, currentPanelId);
            container.Id = Resource.Id.toolbarRoot;
            container.AllowUncheck = true;
            container.CheckedChanged += MapPanelButtonOnCheckedChanged;
            var containerLayout = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            containerLayout.AddRule(LayoutRules.AlignParentTop);
            {
                var button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_view;
                button.SetIcon(Resource.Drawable.icon_view);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_measuring;
                button.SetIcon(Resource.Drawable.icon_ruler);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_config_bscan;
                button.SetIcon(Resource.Drawable.icon_schedule);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_map;
                button.SetIcon(Resource.Drawable.icon_map);
                container.AddView(button);

                button = new SingleIconButton(Context);
                button.Id = Resource.Id.sidebar_config_scheme;
                button.SetIcon(Resource.Drawable.icon_chip);
                button.Visibility = CoreLibrary.AppSettings.IsDeveloperEnabled ? ViewStates.Visible : ViewStates.Gone;
                container.AddView(button);
            }
            result.AddView(container, containerLayout);

            // 底部区域
            var list = new TabsLayout(Context);
            var listLayout = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            listLayout.AddRule(LayoutRules.AlignParentBottom);
            result.AddView(list, listLayout);

            return result;
        }




		/// <summary>
		/// Turns a panel option into the button id to check, or -1 when the option has no tab; the
		/// -1 is passed as-is to the TabsCheckableLayout constructor or to Check.
		/// </summary>
		private static int GetSetupPanelId(SetupPanelOption option)
        {
            switch (option)
            {
                case SetupPanelOption.System:
                    return Resource.Id.sidebar_system;
            }

            return -1;
        }

        /// <summary>
        /// Ascan maps its config option to the sidebar_config_bscan button, matching the id given
        /// in InflateLayout_Ascan; None and other values give -1.
        /// </summary>
        private static int GetAscanPanelId(AscanPanelOption option)
        {
            switch (option)
            {
                case AscanPanelOption.AscanConfig:
                    return Resource.Id.sidebar_config_bscan;

                case AscanPanelOption.Reporting:
                    return Resource.Id.sidebar_config_scheme;
            }

            return -1;
        }

        /// <summary>
        /// Inverse of BscanPanelButtonOnCheckedChanged; the two must list the same id/option pairs,
        /// or a tab checked by the user would come back as a different tab.
        /// </summary>
        private static int GetBscanPanelId(BscanPanelOption option)
        {
            switch (option)
            {
                case BscanPanelOption.List:
                    return Resource.Id.sidebar_measuring;

                case BscanPanelOption.BscanConfig:
                    return Resource.Id.sidebar_config_bscan;

                case BscanPanelOption.ViewConfig:
                    return Resource.Id.sidebar_view;

                case BscanPanelOption.Reporting:
                    return Resource.Id.sidebar_config_scheme;

                case BscanPanelOption.AmplitudeMeasuring:
                    return Resource.Id.sidebar_amplitude;
            }

            return -1;
        }

        private static int GetCrackPanelId(CrackPanelOption option)
        {
            switch (option)
            {
                case CrackPanelOption.List:
                    return Resource.Id.sidebar_measuring;

                case CrackPanelOption.BscanConfig:
                    return Resource.Id.sidebar_config_bscan;

                case CrackPanelOption.ViewConfig:
                    return Resource.Id.sidebar_view;

                case CrackPanelOption.Reporting:
                    return Resource.Id.sidebar_config_scheme;
            }

            return -1;
        }

        /// <summary>
        /// Map has five tabbed options; any other value gives -1, so no tab is checked.
        /// </summary>
        private static int GetMapPanelId(MapPanelOption option)
        {
            switch (option)
            {
                case MapPanelOption.Map:
                    return Resource.Id.sidebar_map;

                case MapPanelOption.List:
                    return Resource.Id.sidebar_measuring;

                case MapPanelOption.BscanConfig:
                    return Resource.Id.sidebar_config_bscan;

                case MapPanelOption.ViewConfig:
                    return Resource.Id.sidebar_view;

                case MapPanelOption.Reporting:
                    return Resource.Id.sidebar_config_scheme;
            }

            return -1;
        }

        /// <summary>
        /// Setup has no None fallback here, so any id other than sidebar_system is forwarded as the
        /// value -1 cast to SetupPanelOption.
        /// </summary>
        private void SetupPanelButtonOnCheckedChanged(int id)
        {
            var option = (SetupPanelOption)(-1);

            if (id == Resource.Id.sidebar_system)
                option = SetupPanelOption.System;

            // The false argument is passed on every forward from these tab handlers; the
            // On*PanelChanged methods above are the path by which changes come back to this view.
            Activity.ConfigManager.OnSetupPanelChanged(option, false);
        }




		/// <summary>
		/// The ids tested are distinct, so at most one if matches; any other id leaves None. For
		/// example, sidebar_config_scheme gives Reporting.
		/// </summary>
		private void AscanPanelButtonOnCheckedChanged(int id)
        {
            var option = AscanPanelOption.None;

            if (id == Resource.Id.sidebar_config_bscan)
                option = AscanPanelOption.AscanConfig;

            if (id == Resource.Id.sidebar_config_scheme)
                option = AscanPanelOption.Reporting;

            Activity.ConfigManager.OnAscanPanelChanged(option, false);
        }

        /// <summary>
        /// Same id-to-option scan as in GetMapPanelId, reversed; an unknown id gives
        /// MapPanelOption.None.
        /// </summary>
        private void MapPanelButtonOnCheckedChanged(int id)
        {
            var option = MapPanelOption.None;

            if (id == Resource.Id.sidebar_map)
                option = MapPanelOption.Map;

            if (id == Resource.Id.sidebar_measuring)
                option = MapPanelOption.List;

            if (id == Resource.Id.sidebar_config_bscan)
                option = MapPanelOption.BscanConfig;

            if (id == Resource.Id.sidebar_view)
                option = MapPanelOption.ViewConfig;

            if (id == Resource.Id.sidebar_config_scheme)
                option = MapPanelOption.Reporting;

            Activity.ConfigManager.OnMapPanelChanged(option, false);
        }

        /// <summary>
        /// sidebar_amplitude is checked only by this strip; the other strips have no such button.
        /// </summary>
        private void BscanPanelButtonOnCheckedChanged(int id)
        {
            var option = BscanPanelOption.None;

            if (id == Resource.Id.sidebar_measuring)
                option = BscanPanelOption.List;

            if (id == Resource.Id.sidebar_config_bscan)
                option = BscanPanelOption.BscanConfig;

            if (id == Resource.Id.sidebar_view)
                option = BscanPanelOption.ViewConfig;

            if (id == Resource.Id.sidebar_config_scheme)
                option = BscanPanelOption.Reporting;

            if (id == Resource.Id.sidebar_amplitude)
                option = BscanPanelOption.AmplitudeMeasuring;

            Activity.ConfigManager.OnBscanPanelChanged(option, false);
        }

        private void CrackPanelButtonOnCheckedChanged(int id)
        {
            var option = CrackPanelOption.None;

            if (id == Resource.Id.sidebar_measuring)
                option = CrackPanelOption.List;

            if (id == Resource.Id.sidebar_config_bscan)
                option = CrackPanelOption.BscanConfig;

            if (id == Resource.Id.sidebar_view)
                option = CrackPanelOption.ViewConfig;

            if (id == Resource.Id.sidebar_config_scheme)
                option = CrackPanelOption.Reporting;

            Activity.ConfigManager.OnCrackPanelChanged(option, false);
        }

        /// <summary>
        /// If an earlier download of this version already exists and carries this app's package
        /// name and signatures, it is opened right away. Otherwise the file is deleted and
        /// downloaded again.
        /// </summary>
        private void VersionBtnOnClick(object sender, EventArgs e)
        {
            // 检查已下载
            var filePath = FileHelper.GetUpdatePath(_version);
            if (File.Exists(filePath))
            {
                if (IsSignedAsThisApp(Context, filePath))
                {
                    var intent2 = GuiHelper.PrepareIntentForExternalOpen(Context, filePath);
                    // Extra on the open intent, set in both paths that open the downloaded
                    // package.
                    intent2.PutExtra("android.intent.extra.NOT_UNKNOWN_SOURCE", true);
                    Context.StartActivity(intent2);
                    return;
                }
                // A file that fails the signature check is removed so DownloadManager can write a
                // new one at the same path.
                File.Delete(filePath);
            }

            // 下载文件
            FileHelper.CreateUpdateFolder();
            var manager = (DownloadManager)Context.GetSystemService(Context.DownloadService);
            // The download URL and the notification title are both built from _version. For
            // example, a version "x" is filled into the title's format string in place of {0}.
            var request = new DownloadManager.Request(Android.Net.Uri.Parse(License.FormatUpdateUrl(_version)));
            request.SetMimeType("application/vnd.android.package-archive");
            request.SetTitle(string.Format(Context.GetText(Resource.String.update_download_notification_title), _version));
            request.SetDescription(Context.GetText(Resource.String.update_download_notification_desc));
            request.SetDestinationUri(Android.Net.Uri.Parse("file://" + filePath));
            var receiver = new UpdateDownloadReceiver(filePath);
            // The receiver is registered before Enqueue so a completion broadcast cannot be
            // missed; until DownloadId is assigned it stays -1, and OnReceive ignores every
            // broadcast in that state.
            Context.RegisterReceiver(receiver, new IntentFilter(DownloadManager.ActionDownloadComplete));
            receiver.DownloadId = manager.Enqueue(request);
            var message = Toast.MakeText(Context, Context.GetText(Resource.String.update_download_notification_desc), ToastLength.Long);
            message.Show();
        }

        /// <summary>
        /// Accepts the archive only if its package name equals this app's and its signature list
        /// matches the installed one: same nonzero count, and equal text for each entry in order.
        /// For example, 1 installed signature against 2 in the archive returns false.
        /// </summary>
        private static bool IsSignedAsThisApp(Context context, string filePath)
        {
            var pm = context.PackageManager;
            // GetPackageArchiveInfo returns null for a file it cannot parse as a package, which is
            // then treated as not matching.
            var archive = pm.GetPackageArchiveInfo(filePath, PackageInfoFlags.Signatures);
            if (archive == null || archive.PackageName != context.PackageName || archive.Signatures == null)
                return false;
            var installed = pm.GetPackageInfo(context.PackageName, PackageInfoFlags.Signatures);
            if (installed?.Signatures == null || installed.Signatures.Count == 0 || installed.Signatures.Count != archive.Signatures.Count)
                return false;
            for (int i = 0; i < installed.Signatures.Count; i++)
            {
                if (installed.Signatures[i].ToCharsString() != archive.Signatures[i].ToCharsString())
                    return false;
            }
            return true;
        }
		#endregion 事件響應




		#region 内部类



		/// <summary>
		/// One-shot listener for a single DownloadManager job: it reacts only to the completion
		/// broadcast carrying its own DownloadId, then unregisters itself and opens the file if it
		/// passes the same signature check as VersionBtnOnClick.
		/// </summary>
		internal class UpdateDownloadReceiver : BroadcastReceiver
        {
            private readonly string _filePath;

            public UpdateDownloadReceiver(string filePath)
            {
                _filePath = filePath;
            }

            /// <summary>
            /// -1 means no job is assigned yet; VersionBtnOnClick sets the real id right after
            /// Enqueue.
            /// </summary>
            public long DownloadId { get; set; } = -1;

            public override void OnReceive(Context context, Intent intent)
            {
                var id = intent.GetLongExtra(DownloadManager.ExtraDownloadId, -1);
                // Completion broadcasts for other downloads, or ones without an id, are ignored,
                // and the receiver stays registered for its own job.
                if (id == -1 || id != DownloadId)
                    return;
                // Unregistered before any file checks, so a missing or badly signed file still
                // ends the listening.
                context.UnregisterReceiver(this);
                if (string.IsNullOrEmpty(_filePath))
                    return;
                // Runs the existence and signature checks again on the finished file before
                // opening it, since the download may have failed or produced another package.
                if (!File.Exists(_filePath) || !IsSignedAsThisApp(context, _filePath))
                    return;
                var intent2 = GuiHelper.PrepareIntentForExternalOpen(context, _filePath);
                intent2.PutExtra("android.intent.extra.NOT_UNKNOWN_SOURCE", true);
                context.StartActivity(intent2);
            }
        }





		#endregion 内部类
	}
}
