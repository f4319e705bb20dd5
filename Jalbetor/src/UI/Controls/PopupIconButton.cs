/*
 * Extends SingleIconButton with a PopupWindow that ShowPopup places next to the button and
 * HidePopup dismisses. The _showing flag makes repeated show or hide calls do nothing, and it is
 * the only record of whether the popup is open. When centre gravity is requested, ShowPopup
 * measures the content and reads the real screen size and the button's screen position. It then
 * centres the popup on the button along that axis, shifting it when it would run off the screen.
 * Disabling the button also unchecks it and hides the popup.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI.Controls
{
    public class PopupIconButton : SingleIconButton
    {
        private PopupWindow _popup;
        /// <summary>
        /// Set only by ShowPopup and HidePopup, so a dismissal that bypasses HidePopup leaves it
        /// unchanged.
        /// </summary>
        private bool        _showing;

        /* ------------------------------------ Constructor ---------------------------------------*/

        public PopupIconButton(Context context) : base(context)
        {
            InitLayout();
            InitParams();
        }
        public PopupIconButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitLayout();
            InitParams();
        }

        protected void InitLayout()
        {
            _popup = new PopupWindow(Context)
            {
                AttachedInDecor = false
            };
        }
        protected void InitParams()
        {
            _showing = false;
        }
        
        #region Properties

        public bool IsShowing => _showing;
        
        public View PopupView
        {
            get => _popup.ContentView;
            // Must be set before ShowPopup. A null content view makes the Measure call there
            // throw.
            set => _popup.ContentView = value;
        }

        #endregion

        /// <summary>
        /// Besides the base fade, disabling clears the checked state and closes any open popup.
        /// </summary>
        protected override void ApplyEnabled(bool enabled)
        {
            base.ApplyEnabled(enabled);
            if (!enabled)
            {
                Checked = false;
                HidePopup();
            }
        }

        #region Public methods

        public void ShowPopup(int offsetX = 0, int offsetY = 0, GravityFlags gravity = GravityFlags.NoGravity)
        {
            // A second call while open is ignored, so the offsets are never recomputed for a popup
            // that is already showing.
            if (_showing) return;
            // Unspecified specs give the content's natural size, which all the offsets below use.
            _popup.ContentView.Measure(MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
                                       MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            
            // Y offset
            var y = 0;
            var loc = new Point();
            // loc receives the full display size in pixels, used as the screen's right and bottom
            // bounds.
            Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetRealSize(loc);
            var wPos = new int[2];
            // wPos holds the button's left and top on screen.
            GetLocationOnScreen(wPos);
            // This branch runs only for vertical centre. Other vertical gravities leave y at 0,
            // directly below the button.
            if ((gravity & GravityFlags.VerticalGravityMask) == GravityFlags.CenterVertical)
            {
                // Align the windows towards the center as default
                y = -(_popup.ContentView.MeasuredHeight + Height) / 2;
                
                // botHeight is the space from the button's top to the screen bottom. If it cannot
                // fit half of the combined height, the popup's bottom aligns with the button's
                // bottom. For example, with h=200 and H=40, centring gives y=-120.
                var botHeight = loc.Y - wPos[1];
                // Otherwise, if the centred popup would start above the screen top, y=-Height
                // aligns the popup's top with the button's top.
                if (botHeight < (_popup.ContentView.MeasuredHeight + Height) / 2f)
                    y = -_popup.ContentView.MeasuredHeight;
                else if (0 > wPos[1] - (_popup.ContentView.MeasuredHeight - Height) / 2f)
                    y = -Height;
            }
            
            // X offset
            var x = 0;
            // This branch runs only for horizontal centre. Other horizontal gravities leave x at
            // 0, aligned with the button's left edge.
            if ((gravity & GravityFlags.HorizontalGravityMask) == GravityFlags.CenterHorizontal)
            {
                // Align the windows towards the center as default
                var shift = (_popup.ContentView.MeasuredWidth - Width) / 2;

                // Shifts left by half the width difference so both centres match. A 300 px popup
                // on a 100 px button gives x=-100.
                x = -shift;
                
                var rightWidth = loc.X - wPos[0];
                // rightWidth is the space from the button's left edge to the screen's right edge.
                // When it is too small, the popup is moved entirely left of the button. When the
                // centred popup would cross the screen's left edge, it aligns with the button's
                // left edge instead.
                if (rightWidth < (_popup.ContentView.MeasuredWidth + Width) / 2) x = -_popup.ContentView.MeasuredWidth;
                else if (0 > wPos[0] - shift) x = 0;
            }
                
            // The caller's offsets are added after the automatic ones, and NoGravity keeps the
            // offsets relative to the button's left and bottom.
            _popup.ShowAsDropDown(this, x + offsetX, y + offsetY, GravityFlags.NoGravity);
            _showing = true;
        }

        public void HidePopup()
        {
            // Dismissing is skipped when the flag says the popup is closed.
            if (!_showing) return;
            _popup.Dismiss();
            _showing = false;
        }

        #endregion
    }
}
