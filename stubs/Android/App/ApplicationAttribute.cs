// Stand-in for Android.App.ApplicationAttribute: marks the app's Application class, which the host creates at the start.
using System;

namespace Android.App
{
    /// <summary>Declares the app's Application class.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed partial class ApplicationAttribute : Attribute
    {
    }
}
