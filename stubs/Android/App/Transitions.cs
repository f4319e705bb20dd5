// Stand-in for Android.Resource.Animation: the framework's transitions that activities name (Android's values).
namespace Android
{
    public sealed partial class Resource
    {
        /// <summary>Framework animations.</summary>
        public sealed partial class Animation
        {
            public const int FadeIn = 17432576;
            public const int FadeOut = 17432577;
        }
    }
}
