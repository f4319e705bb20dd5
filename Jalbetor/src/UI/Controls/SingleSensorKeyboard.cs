/*
 * Popup picker for one of 32 sensor numbers. It uses SensorKeyboardButton keys whose tags hold a
 * "group.button" pair. Show disables the key at the list position matching the current value and
 * places the popup beside the page content. A click turns the tag into the sensor number and
 * passes it to OnDone as text.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gestures;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI.Controls
{
	public class SingleSensorKeyboard : BaseKeyboard
	{
		/// <summary>
		/// List position i stands for value i+1 in Show, so the Add order must follow btnTxt1 to
		/// btnTxt32.
		/// </summary>
		private readonly List<SensorKeyboardButton> _buttons = new List<SensorKeyboardButton>();

		public SingleSensorKeyboard(Context context) : base(context)
		{
			InitLayout();
		}

		private void InitLayout()
		{
			var view = View.Inflate(Context, Resource.Layout.keyboard_single_sensor, null);
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt1));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt2));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt3));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt4));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt5));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt6));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt7));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt8));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt9));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt10));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt11));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt12));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt13));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt14));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt15));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt16));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt17));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt18));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt19));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt20));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt21));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt22));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt23));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt24));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt25));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt26));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt27));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt28));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt29));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt30));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt31));
			_buttons.Add(view.FindViewById<SensorKeyboardButton>(Resource.Id.btnTxt32));

			foreach (var button in _buttons) button.Click += TextBtnOnClick;

			Popup.ContentView = view;
		}

		public override void Show(string text = "")
		{
			var content = ((MainActivity)Context).PageContent;

			// Нужно для правильных размеров попапа
			Popup.ContentView.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

			for (var i = 0; i < 32; i++)
			{
				// For example, text "17" disables _buttons[16]. An empty or other text enables all
				// 32.
				_buttons[i].Enabled = (text != (i + 1).ToString());
			}

			// The popup's right edge aligns with the content's right edge, and it is vertically
			// centred on the content through the negative y offset from the anchor's bottom.
			Popup.ShowAsDropDown(content, content.Width - Popup.ContentView.MeasuredWidth, -(content.Height + Popup.ContentView.MeasuredHeight) / 2, GravityFlags.NoGravity);
		}

		private void TextBtnOnClick(object sender, EventArgs e)
		{
			var tag = (string)((View)sender).Tag;
			// A disabled key is ignored, so the current value cannot be picked again.
			if (!((View)sender).Enabled) return;

			// Both tag parts must be integers separated by a dot, or parsing throws.
			var group_num = Int32.Parse(tag.Split('.')[0]) - 1;
			var button_num = Int32.Parse(tag.Split('.')[1]) - 1;

			// For example, tag "3.2" gives group 2 and button 1, so num is 1*8+2+1 = 11. "1.1"
			// gives 1 and "8.4" gives 32. Show disables by list position while this number comes
			// from the tag, so the layout must make the two agree.
			var num = (button_num * 8) + group_num + 1;

			OnDone($"{num}");
		}
	}
}
