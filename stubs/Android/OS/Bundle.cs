// Stand-in for Android.OS.Bundle: saved state passed to the lifecycle methods.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>A map of saved values.</summary>
    public sealed partial class Bundle : Java.Lang.Object
    {
        /// <summary>The values, by key.</summary>
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
    }
}
