// Stand-in for Android.App.ActivityAttribute and ApplicationAttribute: the manifest entries of the app's classes.
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>Declares an activity of the app.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public bool ResizeableActivity { get; set; }
        public bool HardwareAccelerated { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>Declares the app's Application class.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ApplicationAttribute : Attribute
    {
    }
}
