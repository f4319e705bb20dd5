/*
 * Base RelativeLayout for sidebars hosted inside MainActivity. It exposes that activity and its
 * SidebarContent, and declares empty virtual hooks for activity lifecycle and app-state changes
 * (measure unit, mode, map, B-scan, crack). Subclasses override only the hooks they need.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;

namespace Jalbetor.UI.Sidebars
{
    public abstract class ASidebar : RelativeLayout
    {
        protected ASidebar(Context context) : base(context)
        {
        }

        protected ASidebar(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        #region Properties

        public MainActivity Activity
        {
            // The cast throws InvalidCastException if the view was built with a Context that is
            // not a MainActivity itself, such as a wrapping context.
            get { return (MainActivity) Context; }
        }

        public SidebarContent Owner
        {
            // Each call goes through the Activity cast, so it fails the same way when the Context
            // is not a MainActivity.
            get { return Activity.SidebarContent; }
        }
        #endregion

        #region Events

        public virtual void OnActivityStart()
        {
        }

        public virtual void OnActivityStop()
        {
        }

        public virtual void OnActivityResume()
        {
        }

        public virtual void OnActivityPause()
        {
        }

        public virtual void OnMeasureUnitChanged(CoreLibrary.MeasureUnit unit)
        {
        }

        public virtual void OnModeChanged(ModeOption mode)
        {
        }

        public virtual void OnMapChanged()
        {
        }

        public virtual void OnBscanChanged()
        {
        }

        public virtual void OnCrackChanged()
        {
        }
        #endregion
    }
}
