// Stand-in for Android.Views.IWindowManager, Display and ISurfaceHolder: the window service with the tablet's display, and the holder of a drawing surface.
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;

namespace Android.Views
{
    /// <summary>The window service.</summary>
    public partial interface IWindowManager
    {
        /// <summary>The display windows are shown on.</summary>
        Display DefaultDisplay { get; }
    }

    /// <summary>The screen: the landscape tablet of AppHost.</summary>
    public partial class Display : Java.Lang.Object
    {
        /// <summary>Width in pixels.</summary>
        public int Width => AppHost.WindowWidth;

        /// <summary>Height in pixels.</summary>
        public int Height => AppHost.WindowHeight;

        /// <summary>Writes the display's full size in pixels into the point.</summary>
        public void GetRealSize(Android.Graphics.Point outSize)
        {
            outSize.X = Width;
            outSize.Y = Height;
        }
    }

    /// <summary>Holds a drawing surface.</summary>
    public partial interface ISurfaceHolder
    {
    }

    /// <summary>The window service of the stand-in.</summary>
    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();

        [ModuleInitializer]
        internal static void Register() => AppHost.SystemServices[Context.WindowService] = c => new WindowManager();
    }
}
