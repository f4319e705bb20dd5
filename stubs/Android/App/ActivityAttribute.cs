// Stand-in for Android.App.ActivityAttribute: the manifest entry of an activity class (MainLauncher marks the one to start).
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>Declares an activity and its manifest settings.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }

        public string Label { get; set; }

        public string Theme { get; set; }

        public bool ResizeableActivity { get; set; }

        public bool HardwareAccelerated { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }
}
