using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>
    /// The app started once for all tests that need the host, as examples/Launch starts it: the application
    /// class, then SplashActivity, on a main thread of its own. No licence is stored; a test that works behind
    /// the gate stores one itself and calls <see cref="Relaunch"/>.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        private Handler _handler;

        public AppFixture()
        {
            // A data folder of this run's own, so the app starts with nothing stored.
            System.Environment.SetEnvironmentVariable("ANDROID_DATA_DIR", Path.Combine(Path.GetTempPath(), "jalbetor-tests-" + Guid.NewGuid().ToString("N")));
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                _handler = new Handler(Looper.MainLooper);
                App = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                App.OnCreate();
                Utils.AppSettings.DeviceScanPrefix = "127.0.0.";
                App.StartActivity(new Intent(App, typeof(SplashActivity)));
                ready.Set();
                Looper.Loop();
            }) { IsBackground = true };
            thread.Start();
            ready.Wait();
            WaitFor(() => Main != null);
        }

        public MainApplication App { get; private set; }

        /// <summary>The activities of the host, front last.</summary>
        public IEnumerable<Android.App.Activity> Activities => Run(() =>
            ((IEnumerable<Android.App.Activity>) typeof(Android.App.Activity)
                .GetField("Stack", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ToList());

        /// <summary>The MainActivity in front, or null.</summary>
        public MainActivity Main => Activities.OfType<MainActivity>().LastOrDefault();

        /// <summary>Runs on the main thread and waits for the result.</summary>
        public T Run<T>(Func<T> func)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                return func();
            }
            var done = new ManualResetEventSlim();
            T result = default;
            Exception error = null;
            _handler.Post(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            if (!done.Wait(30000)) throw new TimeoutException("The main thread did not answer.");
            if (error != null) throw new TargetInvocationException(error);
            return result;
        }

        public void Run(Action action) => Run(() => { action(); return 0; });

        /// <summary>Waits until the condition, checked on the main thread, holds.</summary>
        public void WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!Run(condition))
            {
                if (watch.ElapsedMilliseconds > milliseconds) throw new TimeoutException("The condition did not come true.");
                Thread.Sleep(50);
            }
        }

        /// <summary>Starts a new MainActivity over the current one, which then finishes (its OnResume reads the stored licence again).</summary>
        public MainActivity Relaunch()
        {
            var old = Main;
            Run(() => App.StartActivity(new Intent(App, typeof(MainActivity))));
            WaitFor(() => Main != null && Main != old);
            Run(() => old?.Finish());
            return Main;
        }

        /// <summary>The B-scan page's plot.</summary>
        public UI.Plots.BscanView BscanPlot => Run(() => (UI.Plots.BscanView) typeof(UI.Pages.BscanPage).GetField("_plot", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(Main.PageContent.GetContent(PageContentType.Bscan)));

        /// <summary>Whether the shot button takes a shot that shows: the emulated data loaded, the button enabled and the
        /// B-scan page's GL surface up (a shot before it is kept without its image).</summary>
        public bool CanShoot(Android.Views.View shot) => MainApplication.MatrixFakeData != null && shot.Enabled
            && (bool) typeof(UI.Plots.BscanView).GetField("_initiated", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BscanPlot);

        /// <summary>Switches developer mode as the version widget's taps do, when it isn't so already.</summary>
        public void DeveloperMode(bool enabled) => Run(() =>
        {
            if (CoreLibrary.AppSettings.IsDeveloperEnabled != enabled)
                Main.ConfigManager.ToggleDeveloperMode(Main);
        });

        /// <summary>One frame of a GL view, read back on its GL thread (RGBA, bottom row first): drawn anew, or as it last drew it.</summary>
        public static byte[] Frame<T>(T view, bool draw = true, int milliseconds = 30000) where T : Android.Opengl.GLSurfaceView, Android.Opengl.GLSurfaceView.IRenderer
        {
            var pixels = new byte[view.Width * view.Height * 4];
            var done = new ManualResetEventSlim();
            view.QueueEvent(() =>
            {
                if (draw) view.OnDrawFrame(null);
                OpenTK.Graphics.ES31.GL.ReadPixels(0, 0, view.Width, view.Height, OpenTK.Graphics.ES31.PixelFormat.Rgba, OpenTK.Graphics.ES31.PixelType.UnsignedByte, pixels);
                done.Set();
            });
            Assert.True(done.Wait(milliseconds));
            return pixels;
        }

        /// <summary>The popups showing, oldest first (the stand-in's own list).</summary>
        public static List<Android.Widget.PopupWindow> Popups() =>
            (List<Android.Widget.PopupWindow>) typeof(Android.Widget.PopupWindow).GetField("Showing", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>Waits until the map shots that the activity in front queued for saving are written: its save thread runs them in order.</summary>
        public void WaitForMapSaves()
        {
            var saver = Run(() => Main == null ? null : (HandlerThread) typeof(ConnectionManager)
                .GetField("_mapHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main.ConnectionManager));
            var saved = new ManualResetEventSlim();
            if (saver != null && saver.IsAlive && new Handler(saver.Looper).Post(saved.Set)) saved.Wait(60000);
        }

        /// <summary>Waits for the alert and answers it: yes or no.</summary>
        public void Answer(bool yes)
        {
            WaitFor(() => Main.SupportFragmentManager.FindFragmentByTag(UI.Controls.Alert.TAG) is UI.Controls.Alert alert && alert.IsShowing && alert.View != null);
            Run(() => ((UI.Controls.Alert) Main.SupportFragmentManager.FindFragmentByTag(UI.Controls.Alert.TAG)).View
                .FindViewById(yes ? Resource.Id.dialog_positive : Resource.Id.dialog_negative).PerformClick());
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Every test that touches the host runs in this collection, one at a time, on the one started app.</summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
