// Stand-in for the Android parts only the app's own files name: the Application attribute, the screen's real size, and namespaces the app imports without using a type of them.
using System;

namespace Android.App
{
    /// <summary>Declares the app's Application class.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ApplicationAttribute : Attribute
    {
    }
}

namespace Android.Gestures
{
    /// <summary>A drawn gesture.</summary>
    public partial class Gesture : Java.Lang.Object
    {
    }
}

namespace Android.Preferences
{
    /// <summary>Preferences of the platform (the app uses the support library's).</summary>
    public partial class PreferenceManager : Java.Lang.Object
    {
    }
}

namespace Android.Views
{
    public partial class Display
    {
        /// <summary>The whole screen's size in pixels.</summary>
        public void GetRealSize(Android.Graphics.Point outSize)
        {
            outSize.X = Width;
            outSize.Y = Height;
        }
    }
}
