using System.Linq;
using Android.Views;
using Jalbetor.UI;
using Jalbetor.Utils;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>Navigation and the system settings, behind the licence gate (SW1 stored, the activity relaunched).</summary>
    [Collection("App")]
    public class NavigationTests
    {
        private readonly AppFixture _app;

        public NavigationTests(AppFixture app)
        {
            _app = app;
            _app.Run(() =>
            {
                AppSettings.LicenseType = LicenseType.SW1;
                AppSettings.Mode = ModeOption.Setup;
            });
            _app.Relaunch();
        }

        private MainActivity Main => _app.Main;

        private void Click(int id) => _app.Run(() => Main.FindViewById<View>(id).PerformClick());

        private PageContentType Page => _app.Run(() => Main.PageContent.CurrentItem);

        [Fact]
        public void StatusBarButtonsSwitchMode()
        {
            Click(Resource.Id.statusBarModeAscan);
            Assert.Equal(ModeOption.Ascan, AppSettings.Mode);
            Assert.Equal(PageContentType.Ascan, Page);
            Click(Resource.Id.statusBarModeBscan);
            Assert.Equal(ModeOption.Bscan, AppSettings.Mode);
            Assert.Equal(PageContentType.Bscan, Page);
            Click(Resource.Id.statusBarModeSetup);
            Assert.Equal(ModeOption.Setup, AppSettings.Mode);
            Assert.Equal(PageContentType.Connection, Page);
        }

        [Fact]
        public void TouchStripSwitchesModeByColumn()
        {
            void Touch(int column) => _app.Run(() =>
            {
                var strip = Main.FindViewById<View>(Resource.Id.mainFakeStatusBar);
                strip.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, strip.Width * (column + 0.5f) / 6, 1, 0));
            });
            Touch(3);
            Assert.Equal(ModeOption.Ascan, AppSettings.Mode);
            Assert.Equal(PageContentType.Ascan, Page);
            Touch(4);
            Assert.Equal(ModeOption.Ascan, AppSettings.Mode);
            Touch(0);
            Assert.Equal(ModeOption.Map, AppSettings.Mode);
            Touch(5);
            Assert.Equal(PageContentType.Connection, Page);
        }

        [Fact]
        public void SidebarTabsOpenAndCloseTheirPanelAndSwipeCloses()
        {
            Click(Resource.Id.statusBarModeAscan);
            var sidebar = _app.Run(() => Main.SidebarContent);
            bool Shown() => _app.Run(() => sidebar.Visibility == ViewStates.Visible);
            if (Shown()) Click(Resource.Id.sidebar_config_bscan);
            Assert.False(Shown());
            Click(Resource.Id.sidebar_config_bscan);
            Assert.True(Shown());
            Assert.Equal(SidebarContentType.AscanConfig, _app.Run(() => sidebar.CurrentItem));
            Click(Resource.Id.sidebar_config_bscan);
            Assert.False(Shown());
            Click(Resource.Id.sidebar_config_bscan);
            _app.Run(() =>
            {
                sidebar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 100, 100, 0));
                sidebar.DispatchTouchEvent(MotionEvent.Obtain(0, 20, MotionEventActions.Move, 300, 100, 0));
            });
            Assert.False(Shown());
            Assert.Equal(AscanPanelOption.None, MainApplication.ConfigUI.AscanPanel);
        }
    }
}
