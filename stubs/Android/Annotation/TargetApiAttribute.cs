// Stand-in for Android.Annotation.TargetApiAttribute: marks code for an API level.
namespace Android.Annotation
{
    /// <summary>The API level a member targets.</summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.All)]
    public sealed class TargetApiAttribute : global::System.Attribute
    {
        /// <summary>The API level.</summary>
        public int Value { get; set; }
    }
}
