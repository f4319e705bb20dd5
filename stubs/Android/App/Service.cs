// Stand-in for Android.App.Service: a context without a screen.
namespace Android.App
{
    /// <summary>A background component; only its context role is used here.</summary>
    public abstract partial class Service : Android.Content.ContextWrapper
    {
        protected Service() : base((Android.Content.Context) null)
        {
        }
    }
}
