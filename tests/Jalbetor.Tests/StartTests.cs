/*
 * Checks the app's start. The splash activity hands over to MainActivity with its pages, sidebars
 * and managers. Without a licence the key dialog stays up and refuses empty, short and
 * unverifiable keys. A first start with a stored licence shows the startup dialog without an
 * update offer. Tests that change AppSettings relaunch through the shared fixture, and ToastsOf
 * reads toasts from the console.
 */
using System;
using System.IO;
using System.Threading;
using Android.Views;
using Android.Widget;
using Jalbetor.UI;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>The start: SplashActivity hands over to MainActivity, which stays behind the licence gate.</summary>
    [Collection("App")]
    public class StartTests
    {
        private readonly AppFixture _app;

        public StartTests(AppFixture app) => _app = app;

        [Fact]
        public void SplashStartsMainActivity_WithItsPagesAndSidebars()
        {
            var main = _app.Main;
            Assert.NotNull(main);
            // No SplashActivity is left among the fixture's activities.
            Assert.DoesNotContain(_app.Activities, a => a is SplashActivity);
            _app.Run(() =>
            {
                Assert.Same(main.StatusBar, main.FindViewById<StatusBar>(Resource.Id.mainStatusBar));
                Assert.NotNull(main.SidebarTabs);
                Assert.NotNull(main.PageContent.GetContent(PageContentType.Connection));
                Assert.NotNull(main.SidebarContent.GetContent(SidebarContentType.SystemConfig));
                Assert.NotNull(main.ConfigManager);
                Assert.NotNull(main.ConnectionManager);
            });
        }

        [Fact]
        public void NoLicence_KeyDialogRefusesEmptyShortAndUnreachableKeys()
        {
            // With no licence stored, the relaunched activity shows the key dialog.
            AppSettings.LicenseType = LicenseType.None;
            var main = _app.Relaunch();
            var dialog = _app.Run(() => main.SupportFragmentManager.FindFragmentByTag(LicenseKeyDialog.TAG) as LicenseKeyDialog);
            Assert.NotNull(dialog?.View);
            View Key(int id) => dialog.View.FindViewById(id);

            // Done with no key entered gives the key-required toast.
            Assert.Contains(main.GetText(Resource.String.license_key_required), ToastsOf(() => Key(Resource.Id.doneBtn).PerformClick()));

            // A key of only two characters is refused as invalid.
            Assert.Contains(main.GetText(Resource.String.license_invalid_key), ToastsOf(() =>
            {
                Key(Resource.Id.keyA).PerformClick();
                Key(Resource.Id.key1).PerformClick();
                Key(Resource.Id.doneBtn).PerformClick();
            }));

            // The dialog's own probe finds neither the licence server nor the internet; its message is cleared so the key's refusal shows its own.
            var error = _app.Run(() => dialog.View.FindViewById<TextView>(Resource.Id.errorText));
            // The dialog's own probe first shows the no-internet message.
            _app.WaitFor(() => error.Text == main.GetText(Resource.String.error_license_inetoff));
            _app.Run(() =>
            {
                // The message is cleared so the wait below only sees the one the key's check sets.
                dialog.SetError("");
                // Fourteen presses of Q after "A1" fill the sixteen characters, which show in
                // groups of four.
                for (var i = 0; i < 14; i++) Key(Resource.Id.keyQ).PerformClick();
                Assert.Equal("A1QQ-QQQQ-QQQQ-QQQQ", dialog.View.FindViewById<EditText>(Resource.Id.licField).Text);
                Key(Resource.Id.doneBtn).PerformClick();
                // Done puts up a loader fragment while the key is checked.
                Assert.NotNull(main.SupportFragmentManager.FindFragmentByTag("loader"));
            });
            // Waits until the loader has gone and the check has set an error.
            _app.WaitFor(() => main.SupportFragmentManager.FindFragmentByTag("loader") == null && error.Text != "");
            _app.Run(() =>
            {
                // The refusal leaves the same key dialog showing its error, and no startup dialog
                // appears.
                Assert.Equal(ViewStates.Visible, dialog.View.FindViewById(Resource.Id.errorBlock).Visibility);
                Assert.Equal(main.GetText(Resource.String.error_license_inetoff), error.Text);
                Assert.Same(dialog, main.SupportFragmentManager.FindFragmentByTag(LicenseKeyDialog.TAG));
                Assert.Null(main.SupportFragmentManager.FindFragmentByTag(StartupDialog.TAG));
                Assert.True(dialog.Dialog.IsShowing);
            });
            // Nothing is stored: the type stays None and the key stays empty.
            Assert.Equal(LicenseType.None, AppSettings.LicenseType);
            Assert.Equal("", AppSettings.LicenseKey);
        }

        [Fact]
        public void FirstAcceptedStart_StartupDialogShowsLicence_NoUpdateOffered()
        {
            // The licence is stored before the relaunch; the mode is saved here and put back in
            // finally, together with the licence reset.
            AppSettings.LicenseType = LicenseType.SW1;
            AppSettings.LicenseDate = new DateTime(2026, 1, 2).ToString("d");
            var mode = AppSettings.Mode;
            AppSettings.Mode = ModeOption.Setup;
            MainApplication.FirstMainLaunch = true;
            try
            {
                var main = _app.Relaunch();
                var dialog = _app.Run(() => main.SupportFragmentManager.FindFragmentByTag(StartupDialog.TAG) as StartupDialog);
                Assert.True(dialog?.IsShowing);
                // The launch uses up the first-launch flag.
                Assert.False(MainApplication.FirstMainLaunch);
                _app.Run(() =>
                {
                    Assert.Null(main.SupportFragmentManager.FindFragmentByTag(LicenseKeyDialog.TAG));
                    // The SW1 licence shows its own text, and the advanced container is visible.
                    Assert.Equal(main.GetText(Resource.String.startup_sw_warning_build_san), dialog.View.FindViewById<TextView>(Resource.Id.text_license).Text);
                    Assert.Equal(ViewStates.Visible, dialog.View.FindViewById(Resource.Id.advanced_container).Visibility);
                });
                // The version check fails at once without the server: wait until the busy pool has taken it up, then for its answer.
                _app.WaitFor(() => ThreadPool.PendingWorkItemCount == 0);
                // Half a second for the failed check's answer to reach the UI.
                Thread.Sleep(500);
                _app.Run(() =>
                {
                    // No update is offered: the sidebar version is not visible and the dialog's
                    // version text is empty.
                    Assert.NotEqual(ViewStates.Visible, main.FindViewById(Resource.Id.sidebar_version).Visibility);
                    Assert.True(string.IsNullOrEmpty(dialog.View.FindViewById<TextView>(Resource.Id.text_version).Text));
                });
            }
            finally
            {
                AppSettings.LicenseType = LicenseType.None;
                AppSettings.Mode = mode;
            }
        }

        /// <summary>Runs the action on the main thread and returns the texts of the toasts shown meanwhile.</summary>
        private string[] ToastsOf(Action action)
        {
            // Console.Out is swapped while the action runs and restored in finally, even if the
            // action throws.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { _app.Run(action); }
            finally { Console.SetOut(console); }
            // Only lines that start with "Toast: " are kept, without that prefix and without a
            // trailing CR; "Toast: Key required\r" gives "Key required".
            return Array.ConvertAll(Array.FindAll(output.ToString().Split('\n'), l => l.StartsWith("Toast: ")), l => l.Substring("Toast: ".Length).TrimEnd('\r'));
        }
    }
}
