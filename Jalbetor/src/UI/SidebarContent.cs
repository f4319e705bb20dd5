/*
 * Hosts one sidebar panel at a time, picked by SidebarContentType from a dictionary of ten panels
 * built once in InitLayout. Show swaps the chosen panel into an inner container and makes the view
 * visible, while Hide only hides it and leaves the panel attached. An overlay stacked above the
 * container is visible while the view is disabled, so it catches clicks meant for the panel.
 * Lifecycle, unit, mode, map, B-scan and crack notifications go to every registered panel, whether
 * shown or not. A gesture detector sees touches before the panels do, and a swipe in the layout's
 * direction reports a None panel for the current mode to the activity's ConfigManager.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using CommunicationShared;

using CoreLibrary;

using Jalbetor.Classes;
using Jalbetor.UI.Sidebars;
using Jalbetor.Utils;

using AView = Android.Views.View;
using AppSettings = Jalbetor.Utils.AppSettings;

namespace Jalbetor.UI
{
    public class SidebarContent : RelativeLayout
    {
        /// <summary>
        /// Added after _container in InitLayout, so it is drawn above it. Being clickable and
        /// focusable, it takes touches that would otherwise reach the panel.
        /// </summary>
        private AView _overlay;
        private ViewGroup _container;
        private GestureDetector _gestureDetector;
        /// <summary>
        /// Holds one instance per type for the view's whole life. Show reuses these instances, so a
        /// panel keeps its state between showings.
        /// </summary>
        private readonly Dictionary<SidebarContentType, ASidebar> _list = new Dictionary<SidebarContentType, ASidebar>();

        /// <summary>
        /// Starts at -1 cast to the enum rather than at a default member, because Show compares
        /// against it to decide whether to skip.
        /// </summary>
        public SidebarContentType CurrentItem { get; set; } = (SidebarContentType) (-1);

        public SidebarContent(Context context)
            : base(context)
        {
            InitLayout();
            InitWidget();
        }

        public SidebarContent(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            InitLayout();
            InitWidget();
        }

        /// <summary>
        /// Must run before InitWidget, which reads _overlay created here.
        /// </summary>
        protected void InitLayout()
        {
            _container = new RelativeLayout(Context);

            // The container goes in first so that the overlay added next lies on top of it.
            AddView(
                _container, new RelativeLayout.LayoutParams(
                    LayoutParams.MatchParent, LayoutParams.MatchParent)
            );

            _overlay = new AView(Context);

            AddView(
                _overlay, new RelativeLayout.LayoutParams(
                    LayoutParams.MatchParent, LayoutParams.MatchParent)
            );

            // Dictionary.Add throws on a duplicate key, so clearing first lets this method run
            // again without failing.
            _list.Clear();
            _list.Add(SidebarContentType.BscanConfig, new ConfigBscanSidebar(Context));
            _list.Add(SidebarContentType.AscanConfig, new ConfigAscanSidebar(Context));
            _list.Add(SidebarContentType.SystemConfig, new ConfigSystemSidebar(Context));
            _list.Add(SidebarContentType.ViewConfig, new ConfigViewSidebar(Context));
            _list.Add(SidebarContentType.Map, new MapSidebar(Context));
            _list.Add(SidebarContentType.MapList, new MapListSidebar(Context));
            _list.Add(SidebarContentType.BscanList, new BscanListSidebar(Context));
            _list.Add(SidebarContentType.CrackList, new CrackListSidebar(Context));
            _list.Add(SidebarContentType.Reporting, new ReportingSidebar(Context));
            _list.Add(SidebarContentType.AmplitudeMeasuring, new AmplitudeSidebar(Context));

            _gestureDetector = new GestureDetector(Context, new TouchGestures(Context));
        }

        protected void InitWidget()
        {
            _overlay.Clickable = true;
            _overlay.Focusable = true;

            _overlay.SetBackgroundResource(Resource.Color.jalbetor_color_sidebar_overlay);
            // Matches the overlay to the current Enabled state before the overridden setter is
            // ever called.
            _overlay.Visibility = Enabled ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the view was created with a context that is not
        /// a MainActivity.
        /// </summary>
        public MainActivity Activity => (MainActivity) Context;

        public override bool Enabled
        {
            get => base.Enabled;

            set
            {
                // The overlay is shown when disabled and hidden when enabled, the same rule
                // InitWidget applies at startup.
                _overlay.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
                base.Enabled = value;
            }
        }

        /// <summary>
        /// Returns true only when the detector's listener handles the gesture, for example the
        /// swipe in TouchGestures.OnScroll. The event is then intercepted and the child panel no
        /// longer receives it.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            return _gestureDetector.OnTouchEvent(e);
        }

        public void Show(SidebarContentType key)
        {
            // Showing the panel already on screen is a no-op, which avoids detaching and re-adding
            // the same view. After Hide, the same key passes this check and is re-added.
            if (Visibility == ViewStates.Visible && CurrentItem == key)
            {
                return;
            }

            // The container holds at most one panel, so the old one is removed before the new one
            // is added.
            if (_container.ChildCount > 0)
            {
                _container.RemoveAllViews();
            }

            _container.AddView(
                GetContent(key), new RelativeLayout.LayoutParams(
                    LayoutParams.MatchParent, LayoutParams.MatchParent)
            );

            Visibility = ViewStates.Visible;
            // Set last, after the panel is attached, so the skip check above sees the key only
            // once it is displayed.
            CurrentItem = key;
        }

        /// <summary>
        /// Leaves the panel in the container and CurrentItem unchanged.
        /// </summary>
        public void Hide()
        {
            Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a type that was not registered in
        /// InitLayout.
        /// </summary>
        public ASidebar GetContent(SidebarContentType key)
        {
            return _list[key];
        }

        /// <summary>
        /// Sent to every registered panel, not only the one currently shown.
        /// </summary>
        public void OnActivityStart()
        {
            foreach (ASidebar sidebar in _list.Values)
            {
                sidebar.OnActivityStart();
            }
        }

        public void OnActivityStop()
        {
            foreach (ASidebar sidebar in _list.Values)
            {
                sidebar.OnActivityStop();
            }
        }

        public void OnActivityResume()
        {
            foreach (ASidebar sidebar in _list.Values)
            {
                sidebar.OnActivityResume();
            }
        }

        public void OnActivityPause()
        {
            foreach (ASidebar sidebar in _list.Values)
            {
                sidebar.OnActivityPause();
            }
        }

        public void OnMeasureUnitChanged(MeasureUnit unit)
        {
            foreach (ASidebar sidebar in _list.Values)
            {
                sidebar.OnMeasureUnitChanged(unit);
            }
        }

        public void OnModeChanged(ModeOption mode)
        {
            foreach (ASidebar sidebar in _list.Values)
            {
                sidebar.OnModeChanged(mode);
            }
        }
        
        public virtual void OnMapChanged()
        {
            foreach (ASidebar sidebar in _list.Values)
            {
                sidebar.OnMapChanged();
            }
        }

        public virtual void OnBscanChanged()
        {
            // Iterates key/value pairs but uses only the panel, so the result is the same as
            // looping over Values.
            foreach (KeyValuePair<SidebarContentType, ASidebar> sidebarPair in _list)
            {
                sidebarPair.Value.OnBscanChanged();
            }
        }

        public virtual void OnCrackChanged()
        {
            foreach (KeyValuePair<SidebarContentType, ASidebar> sidebarPair in _list)
            {
                sidebarPair.Value.OnCrackChanged();
            }
        }

        /// <summary>
        /// Keeps the context so that it can reach MainActivity's ConfigManager when a swipe is
        /// recognised.
        /// </summary>
        internal class TouchGestures : GestureDetector.SimpleOnGestureListener
        {
            private readonly Context _context;
            private readonly SwipeDetector _detector;

            public TouchGestures(Context context)
            {
                _context = context;
                _detector = new SwipeDetector(30, 60);
            }

            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                // Left-handed layouts react to a left swipe and all others to a right swipe.
                if (AppSettings.Layout == ConfigLayout.LeftHanded
                        ? _detector.IsLeftSwipe(e1, e2, distanceX)
                        : _detector.IsRightSwipe(e1, e2, distanceX))
                {
                    // Each mode reports the None option of its own panel type. Setup and any other
                    // mode make no call but still count as handled.
                    switch (AppSettings.Mode)
                    {
                        case ModeOption.Ascan:
                            ((MainActivity) _context).ConfigManager.OnAscanPanelChanged(AscanPanelOption.None, true);
                            break;
                        
                        case ModeOption.Bscan:
                            ((MainActivity) _context).ConfigManager.OnBscanPanelChanged(BscanPanelOption.None, true);
                            break;

                        case ModeOption.Crack:
                            ((MainActivity) _context).ConfigManager.OnCrackPanelChanged(CrackPanelOption.None, true);
                            break;

                        case ModeOption.Map:
                            ((MainActivity) _context).ConfigManager.OnMapPanelChanged(MapPanelOption.None, true);
                            break;
                    }

                    // Returning true marks the scroll as consumed, which makes
                    // OnInterceptTouchEvent take the gesture from the child panel.
                    return true;
                }
                return false;
            }
        }
    }
}
