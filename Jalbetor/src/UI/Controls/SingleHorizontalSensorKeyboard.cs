/*
 * Presents a popup keyboard of 64 sensor buttons and reports the picked sensor as a 1-based number
 * string through Done. InitLayout inflates the layout once, collects the buttons in order into
 * _buttons, wires each one to TextBtnOnClick and makes the layout the popup's content. Show
 * disables the button matching the current value and positions the popup centered over
 * MainActivity's page area. A click decodes the button's tag into a number and passes it to
 * OnDone.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Jalbetor.UI.Controls;

namespace Jalbetor.UI.Controls {
    public class SingleHorizontalSensorKeyboard : BaseKeyboard {
        /// <summary>
        /// Holds the buttons in id order 1 to 64. Show indexes this list with 0 to 63, so it must
        /// keep exactly that order and count.
        /// </summary>
        private readonly List<SensorKeyboardButton> _buttons = new List<SensorKeyboardButton>();

        /// <summary>
        /// The layout is built once here and reused by every Show.
        /// </summary>
        public SingleHorizontalSensorKeyboard(Context context) : base(context) {
            InitLayout();
        }

        private void InitLayout() {
            // Inflated without a parent because it only lives as the popup's content view.
            var layout = View.Inflate(Context, Resource.Layout.layout_horizontal_sensor_keyboard, null);
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_1));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_2));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_3));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_4));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_5));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_6));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_7));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_8));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_9));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_10));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_11));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_12));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_13));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_14));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_15));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_16));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_17));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_18));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_19));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_20));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_21));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_22));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_23));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_24));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_25));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_26));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_27));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_28));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_29));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_30));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_31));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_32));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_33));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_34));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_35));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_36));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_37));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_38));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_39));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_40));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_41));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_42));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_43));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_44));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_45));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_46));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_47));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_48));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_49));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_50));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_51));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_52));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_53));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_54));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_55));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_56));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_57));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_58));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_59));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_60));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_61));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_62));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_63));
            _buttons.Add(layout.FindViewById<SensorKeyboardButton>(Resource.Id.single_hor_keyboard_sensor_64));
            // All buttons share one handler, which tells them apart by their Tag.
            foreach (var button in _buttons) {
                button.Click += TextBtnOnClick;
            }
            // Setting the content here lets Show measure it before the popup is displayed.
            Popup.ContentView = layout;
        }

        public override void Show(string text = "") {
            // Context must be a MainActivity. Its View is the anchor, and its PageContent height
            // is the area the popup is centered in.
            var decorView = ((MainActivity) Context).View;
            // Measuring with unspecified specs gives the content's natural size, which the offsets
            // below need before the popup is shown.
            Popup.ContentView.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            // Disables only the button whose 1-based number equals text; for example, "5" disables
            // _buttons[4]. The default empty text, or any text that is not 1 to 64, leaves all 64
            // enabled.
            for (var i = 0; i < 64; i++) {
                _buttons[i].Enabled = text != (i + 1).ToString();
            }
            // An extra vertical shift in pixels, read from keyboard_horizontal_darken_width.
            var darken = Context.Resources.GetDimensionPixelSize(Resource.Dimension.keyboard_horizontal_darken_width);
            // x centers the popup across the anchor, e.g. (1080 - 800) / 2 = 140. A drop-down
            // starts at the anchor's bottom edge, so subtracting decorView.Height moves back to
            // its top. The rest centers the popup in PageContent and adds the darken shift, e.g.
            // 20 + (1500 - 600) / 2 - 1700 = -1230.
            Popup.ShowAsDropDown(decorView, (decorView.Width - Popup.ContentView.MeasuredWidth) / 2, darken + (((MainActivity) Context).PageContent.Height - Popup.ContentView.MeasuredHeight) / 2 - decorView.Height, GravityFlags.NoGravity);
        }

        private void TextBtnOnClick(object sender, EventArgs e) {
            // The double cast goes through SensorKeyboardButton to View and throws if the sender
            // is any other type.
            var button = (View) (SensorKeyboardButton) sender;
            var tag = (string) button.Tag;
            // Disabled buttons report nothing.
            if (!button.Enabled) return;
            // The tag must hold two dot-separated integers; int.Parse throws on anything else.
            var split = tag.Split('.');
            var i = int.Parse(split[0]) - 1;
            // The first part is a position within a group of 16 and the second picks the group,
            // giving a 0-based index. For example, tag "3.2" gives i = 2 and j = 16 + 2 = 18, and
            // Done receives "19".
            var j = (int.Parse(split[1]) - 1) * 16 + i;
            // The value is reported 1-based, the same form that Show takes as text.
            OnDone((j + 1).ToString());
        }
    }
}
