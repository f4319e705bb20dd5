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
    }
}
