/*
 * Popup numeric keypad that edits a number in its own EditText and hands the text to OnDone when
 * Enter is pressed. Show places the popup beside the page content, fills the field with the
 * starting text and puts the cursor at the end. Digit, dot and minus keys all go through
 * TextBtnOnClick, which edits around the cursor. It keeps one minus only at the front, at most one
 * dot, and no lone leading zero before a digit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gestures;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI.Controls
{
	public class NumberKeyboard : BaseKeyboard
	{
		private EditText _field;

		public NumberKeyboard(Context context) : base(context)
		{
			InitLayout();
		}

		private void InitLayout()
		{
			var view = View.Inflate(Context, Resource.Layout.keyboard_number, null);
			_field = view.FindViewById<EditText>(Resource.Id.field);
			// Focusing the field does not open the system soft keyboard; the popup keys replace
			// it.
			_field.ShowSoftInputOnFocus = false;

			view.FindViewById(Resource.Id.btnEnter).Click += (a, b) =>
			{
				OnDone(_field.Text);
				if (AutohideOnDone) Hide();
			};
			view.FindViewById(Resource.Id.btnDelete).Click += (a, b) =>
			{
				// Removes the character before the cursor. For example, "12|3" becomes "1|3"; at
				// position 0 nothing changes.
				var pos = _field.SelectionStart;
				if (pos > 0)
				{
					_field.Text = _field.Text.Remove(pos - 1, 1);
					_field.SetSelection(pos - 1);
				}
			};

			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxt0).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxt1).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxt2).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxt3).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxt4).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxt5).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxt6).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxt7).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxt8).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxt9).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxtDot).Click += TextBtnOnClick;
			view.FindViewById<KeyboardTextButton>(Resource.Id.btnTxtMinus).Click += TextBtnOnClick;

			Popup.ContentView = view;
		}

		public override void Show(string text = "")
		{
			// Requires Context to be MainActivity, or the cast throws.
			var content = ((MainActivity)Context).PageContent;

			// Нужно для правильных размеров попапа
			Popup.ContentView.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

			// The x offset aligns the popup's right edge with the content's right edge. The y
			// offset is measured from the anchor's bottom. For example, with content 1000 high and
			// a popup 400 high, y is -700, so the popup spans 300 to 700, centred on the content.
			Popup.ShowAsDropDown(content, content.Width - Popup.ContentView.MeasuredWidth, -(content.Height + Popup.ContentView.MeasuredHeight) / 2, GravityFlags.NoGravity);

			// После вызова ShowAsDropDown иначе сломается позиционирование
			_field.Text = !String.IsNullOrEmpty(text) ? text : "";
			// The cursor is placed at the end so typing appends.
			_field.SetSelection(_field.Text.Length);
			_field.RequestFocus();
		}

		private void TextBtnOnClick(object sender, EventArgs e)
		{
			var sender1 = (KeyboardTextButton)sender;
			var pos = _field.SelectionStart;
			var text = sender1.Text;
			// Any key but minus typed before a leading minus is ignored, which keeps the sign
			// first.
			if (pos == 0 && text != "-")
			{
				if (_field.Text.StartsWith("-")) return;
			}

			if (text == ".")
			{
				// A second dot is ignored. An empty field becomes "0." with the cursor at 2.
				if (_field.Text.Contains(text)) return;
				if (_field.Text.Length == 0)
				{
					_field.Text = "0";
					pos = 1;
				}
				_field.Text = _field.Text.Insert(pos, text);
				pos++;
			}
			else if (text == "-")
			{
				// Minus toggles the sign at the front whatever the cursor position. For example,
				// "-12" with cursor 3 becomes "12" with cursor 2, and "12" with cursor 1 becomes
				// "-12" with cursor 2.
				if (_field.Text.Contains(text))
				{
					_field.Text = _field.Text.Remove(0, 1);
					if (pos > 0) pos--;
				}
				else
				{
					_field.Text = _field.Text.Insert(0, text);
					pos++;
				}
			}
			else
			{
				// A lone leading zero is replaced. For example, "0" with cursor 1 and key 5 gives
				// "5", and "-0" with cursor 2 gives "-5".
				if ((_field.Text.StartsWith("0") && pos == 1) || (_field.Text.StartsWith("-0") && pos == 2))
				{
					pos--;
					_field.Text = _field.Text.Remove(pos, 1);
				}
				_field.Text = _field.Text.Insert(pos, text);
				pos++;
			}

			_field.SetSelection(pos);
		}
	}
}
