// Stand-in for Android.Resource: the framework's resource ids that the code names (Android's values).
namespace Android
{
    /// <summary>Framework resources.</summary>
    public sealed partial class Resource
    {
        /// <summary>Framework attributes.</summary>
        public sealed partial class Attribute
        {
            public const int StateEnabled = 16842910;
            public const int StateChecked = 16842912;
            public const int StatePressed = 16842919;
        }
    }
}
