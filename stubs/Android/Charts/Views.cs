// Stand-in for the Android.Views and Android.Content.Res members the charts use: touch interception and the system resources.
namespace Android.Views
{
    public partial interface IViewParent
    {
        /// <summary>Asks the parent not to take the current touch gesture away.</summary>
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public abstract partial class ViewGroup
    {
        /// <summary>Whether a child asked to keep the current gesture.</summary>
        internal bool DisallowIntercept { get; private set; }

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            DisallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        /// <summary>The system's resources; here the app's, which carry the window metrics.</summary>
        public static Resources System => App;
    }
}
