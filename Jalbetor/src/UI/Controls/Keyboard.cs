/*
 * Provides an on-screen text keyboard shown in a popup over the main activity's page area, editing
 * a private EditText without the system soft keyboard. Every key handler edits _field.Text as a
 * whole string and then restores the cursor with SetSelection. Caps changes the letter buttons'
 * own text, so the case typed is whatever label the button currently shows. Ins switches to
 * overwrite mode, which TextBtnOnClick checks on every keypress. Done hands the text to OnDone and
 * may hide the popup. Show positions the popup, loads the initial text and puts the cursor at its
 * end.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;
using Jalbetor.Classes;

namespace Jalbetor.UI.Controls
{
    public class Keyboard : BaseKeyboard
    {
        /// <summary>
        /// The Ins toggle, kept as a field because TextBtnOnClick reads its Checked state on every
        /// character key.
        /// </summary>
        private KeyboardImageButton _insBtn;
        private EditText            _field;

        /// <summary>
        /// Only the 26 letter buttons are added here, so digits and symbols keep their case when
        /// Caps toggles.
        /// </summary>
        private readonly List<KeyboardTextButton> _capsDependentButtons = new List<KeyboardTextButton>();

        /* ------------------------------------- Constructor --------------------------------------*/

        public Keyboard(Context context) : base(context)
        {
            InitLayout();
        }

        /* ------------------------------------- InitLayout ---------------------------------------*/

        private void InitLayout()
        {
            var container = View.Inflate(Context, Resource.Layout.keyboard, null);
            
            _field = container.FindViewById<EditText>(Resource.Id.keyboard_field);
            // Keeps the system soft keyboard from opening when the field gains focus. The field is
            // edited only through the buttons below.
            _field.ShowSoftInputOnFocus = false;

            container.FindViewById(Resource.Id.keyboard_done_btn).Click += (a, b) =>
            {
                OnDone(_field.Text);
                // OnDone runs before any hiding, so the handler sees the text while the popup is
                // still open.
                if (AutohideOnDone) Hide();
            };
            container.FindViewById(Resource.Id.keyboard_left_btn).Click += (a, b) =>
            {
                // Clamping to 0 keeps the cursor at the start. For example, a SelectionStart of 0
                // gives -1, which becomes 0.
                var newPosition = MathHelper.Clamp(_field.SelectionStart - 1, 0, _field.Text.Length);
                _field.SetSelection(newPosition);
            };
            container.FindViewById(Resource.Id.keyboard_right_btn).Click += (a, b) =>
            {
                // Clamped to the text length, so at the end of "abc" the cursor stays at 3.
                var newPosition = MathHelper.Clamp(_field.SelectionStart + 1, 0, _field.Text.Length);
                _field.SetSelection(newPosition);
            };

            // Caps button
            var capsBtn = container.FindViewById<KeyboardImageButton>(Resource.Id.keyboard_caps_btn);
            capsBtn.Click += (a, b) =>
            {
                // The flag is flipped first, so the loop below applies the new case. Checked means
                // upper case.
                capsBtn.Checked = !capsBtn.Checked;
                foreach (var button in _capsDependentButtons)
                {
                    // Rewrites each button label in place, and TextBtnOnClick inserts that label.
                    button.Text = capsBtn.Checked
                        ? button.Text.ToUpperInvariant()
                        : button.Text.ToLowerInvariant();
                }
            };

            // Backspace button
            var backspaceBtn = container.FindViewById(Resource.Id.keyboard_backspace);
            backspaceBtn.Click += (a, b) =>
            {
                var sel = _field.SelectionStart;
                // Does nothing when the cursor is at the start.
                if (sel > 0)
                {
                    // Removes the character before the cursor. For "abc" with the cursor at 2, the
                    // text becomes "ac" and the cursor moves to 1. SetSelection follows because
                    // replacing the text resets the selection.
                    _field.Text = _field.Text.Remove(sel - 1, 1);
                    _field.SetSelection(sel - 1);
                }
            };
            backspaceBtn.LongClick += (a, b) =>
            {
                // A long press on Backspace clears the whole field.
                _field.Text = "";
            };

            // Delete button
            var deleteBtn = container.FindViewById(Resource.Id.keyboard_delete);
            deleteBtn.Click += (a, b) =>
            {
                var sel = _field.SelectionStart;
                // Removes the character after the cursor and leaves the cursor where it was. At
                // the end of the text, or with empty text, it does nothing.
                if (_field.Text.Length > 0 && sel < _field.Text.Length)
                {
                    _field.Text = _field.Text.Remove(sel, 1);
                    _field.SetSelection(sel);
                }
            };
            deleteBtn.LongClick += (a, b) =>
            {
                // A long press on Delete also clears the whole field.
                _field.Text = "";
            };

            // Ins button
            _insBtn = container.FindViewById<KeyboardImageButton>(Resource.Id.keyboard_ins_btn);
            _insBtn.Click += (a, b) =>
            {
                // Only flips the flag. Overwrite behaviour lives in TextBtnOnClick.
                _insBtn.Checked = !_insBtn.Checked;
            };

            // Letter buttons
            var table = new []
            {
                Resource.Id.keyboard_q_btn,
                Resource.Id.keyboard_w_btn,
                Resource.Id.keyboard_e_btn,
                Resource.Id.keyboard_r_btn,
                Resource.Id.keyboard_t_btn,
                Resource.Id.keyboard_y_btn,
                Resource.Id.keyboard_u_btn,
                Resource.Id.keyboard_i_btn,
                Resource.Id.keyboard_o_btn,
                Resource.Id.keyboard_p_btn,

                Resource.Id.keyboard_a_btn,
                Resource.Id.keyboard_s_btn,
                Resource.Id.keyboard_d_btn,
                Resource.Id.keyboard_f_btn,
                Resource.Id.keyboard_g_btn,
                Resource.Id.keyboard_h_btn,
                Resource.Id.keyboard_j_btn,
                Resource.Id.keyboard_k_btn,
                Resource.Id.keyboard_l_btn,

                Resource.Id.keyboard_z_btn,
                Resource.Id.keyboard_x_btn,
                Resource.Id.keyboard_c_btn,
                Resource.Id.keyboard_v_btn,
                Resource.Id.keyboard_b_btn,
                Resource.Id.keyboard_n_btn,
                Resource.Id.keyboard_m_btn
            };

            for (var i = 0; i < table.Length; i++)
            {
                var btn = container.FindViewById<KeyboardTextButton>(table[i]);
                btn.Click += TextBtnOnClick;
                // Each letter both types its label and follows the Caps state.
                _capsDependentButtons.Add(btn);
            }

            // Other buttons
            
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_0_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_1_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_2_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_3_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_4_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_5_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_6_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_7_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_8_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_9_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_minus_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_eq_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_lparen_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_rparen_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_underscore_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_dot_btn).Click += TextBtnOnClick;
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_comma_btn).Click += TextBtnOnClick;
            // The space key goes through the same handler, so its button text is what gets
            // inserted.
            container.FindViewById<KeyboardTextButton>(Resource.Id.keyboard_space_btn).Click += TextBtnOnClick;

            // The inflated view becomes the content of the base class popup. Show relies on this
            // being set.
            Popup.ContentView = container;
        }

        #region Public methods

        /// <summary>
        /// Requires Context to be a MainActivity, because the cast throws otherwise. Its
        /// PageContent view is the anchor the popup is centred on.
        /// </summary>
        public override void Show(string text = "")
        {
            var box = ((MainActivity)Context).PageContent;
            
            // Measuring with unspecified specs gives the content's natural size before it is
            // shown, which the offsets below need.
            Popup.ContentView.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
                                      View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            
            // A drop-down appears below its anchor, so subtracting box.Height lifts it to the
            // anchor's top before centring. For an 800x600 box and a 400x300 popup, x is 200 and y
            // is 150-600 = -450, leaving 150 px above and below.
            Popup.ShowAsDropDown(box, (box.Width  - Popup.ContentView.MeasuredWidth) / 2,
                                      (box.Height - Popup.ContentView.MeasuredHeight) / 2 - box.Height,
                                      GravityFlags.NoGravity);

            // A null or empty argument both give an empty field.
            _field.Text = !string.IsNullOrEmpty(text) ? text : "";
            // Places the cursor after the initial text so that typing appends to it.
            _field.SetSelection(_field.Text.Length);
            _field.RequestFocus();
        }

        #endregion

        private void TextBtnOnClick(object sender, System.EventArgs e)
        {
            var btn = (KeyboardTextButton)sender;
            var sel = _field.SelectionStart;
            // In overwrite mode, the character under the cursor is removed first unless the cursor
            // is at the end, where the key just inserts.
            if (_insBtn.Checked && sel < _field.Text.Length)
            {
                _field.Text = _field.Text.Remove(sel, 1);
            }
            _field.Text = _field.Text.Insert(sel, btn.Text);
            // Advances the cursor by one, which lands right after the inserted text for
            // single-character labels.
            _field.SetSelection(sel + 1);
        }
    }
}
