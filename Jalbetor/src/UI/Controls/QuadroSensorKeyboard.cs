/*
 * Popup picker for one of eight groups. Each group is a clickable ViewGroup whose string tag is
 * the value passed to OnDone. Show takes the current value as text and disables the group numbered
 * the same, 1 to 8, along with its direct children. It then positions the popup beside the page
 * content like the other keyboards.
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
	public class QuadroSensorKeyboard : BaseKeyboard
	{
		private readonly List<ViewGroup> _buttons = new List<ViewGroup>();

		public QuadroSensorKeyboard(Context context) : base(context)
		{
			InitLayout();
		}

		private void InitLayout()
		{
			var view = View.Inflate(Context, Resource.Layout.keyboard_quadro_sensor, null);
			_buttons.Add(view.FindViewById<ViewGroup>(Resource.Id.btnTxt1));
			_buttons.Add(view.FindViewById<ViewGroup>(Resource.Id.btnTxt2));
			_buttons.Add(view.FindViewById<ViewGroup>(Resource.Id.btnTxt3));
			_buttons.Add(view.FindViewById<ViewGroup>(Resource.Id.btnTxt4));
			_buttons.Add(view.FindViewById<ViewGroup>(Resource.Id.btnTxt5));
			_buttons.Add(view.FindViewById<ViewGroup>(Resource.Id.btnTxt6));
			_buttons.Add(view.FindViewById<ViewGroup>(Resource.Id.btnTxt7));
			_buttons.Add(view.FindViewById<ViewGroup>(Resource.Id.btnTxt8));

			// List order matters: Show treats position i as value i+1, so the Add calls must
			// follow btnTxt1 to btnTxt8.
			foreach (var button in _buttons) button.Click += GroupBtnOnClick;

			Popup.ContentView = view;
		}

		public override void Show(string text = "")
		{
			var content = ((MainActivity)Context).PageContent;

			// Нужно для правильных размеров попапа
			Popup.ContentView.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

			for (var i = 0; i < 8; i++)
			{
				// For example, text "3" disables _buttons[2] and its children. Any text outside
				// "1" to "8" leaves all eight enabled.
				_buttons[i].Enabled = (text != (i+1).ToString());
				for (var x = 0; x < _buttons[i].ChildCount; x++)
				{
					_buttons[i].GetChildAt(x).Enabled = _buttons[i].Enabled;
				}
			}

			Popup.ShowAsDropDown(content, content.Width - Popup.ContentView.MeasuredWidth, -(content.Height + Popup.ContentView.MeasuredHeight) / 2, GravityFlags.NoGravity);
		}

		private void GroupBtnOnClick(object sender, EventArgs e)
		{
			var tag = (string)((View)sender).Tag;
			// A disabled group is ignored, so the current value cannot be picked again.
			if (!((View)sender).Enabled) return;

			OnDone(tag);
		}
	}
}
