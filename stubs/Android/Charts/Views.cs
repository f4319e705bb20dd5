// Stand-in for the Android.Views and Android.Content.Res members the chart views use.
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

    public partial class View
    {
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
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
