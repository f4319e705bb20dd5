using System;
using Android.Graphics;
using Jalbetor.Utils;

namespace Jalbetor
{
    /// <summary>
    /// Base of the app's activities: CoreLibrary's activity chain plus a screen capture for the
    /// report.
    /// </summary>
    public abstract class Activity : CoreLibrary.Activity
    {
        /// <summary>
        /// Raised on the UI thread with the picture that CaptureScreen took.
        /// </summary>
        public event Action<Bitmap> ScreenCaptureReady;

        /// <summary>
        /// Draws the whole window into a bitmap once the current UI work is done.
        /// </summary>
        public void CaptureScreen()
        {
            var view = Window.DecorView;
            view.Post(() => ScreenCaptureReady?.Invoke(GuiHelper.MakeScreenshot(view)));
        }
    }
}
