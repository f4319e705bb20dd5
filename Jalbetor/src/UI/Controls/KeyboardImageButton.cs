/*
 * Image key for the on-screen keyboards that implements ICheckable itself. Checked and Toggle
 * change a private flag, raise CheckedChanged and refresh the drawable state, and
 * OnCreateDrawableState adds state_checked to that state. When ToggleButton is set, each refresh
 * also tints the image with the selected or default text color. A click vibrates and plays the
 * sound as the flags and AppSettings.Sound allow, then runs the base click.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Content.Res;
using Jalbetor.Utils;

namespace Jalbetor.UI.Controls
{
	public class KeyboardImageButton : AppCompatImageButton, Android.Widget.ICheckable
	{
		private bool _checked;
		public bool EnableVibrate { get; set; } = true;
		public bool EnableSound { get; set; } = true;

		public event Action<bool> CheckedChanged;

		private static readonly int[] CheckedStateSet = { Android.Resource.Attribute.StateChecked };

		/// <summary>
		/// This runtime constructor wraps an existing Java object and skips RefreshCheckedState.
		/// </summary>
		protected KeyboardImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public KeyboardImageButton(Context context) : base(context)
		{
			RefreshCheckedState();
		}

		public KeyboardImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.KeyboardButton, 0, 0);
			try
			{
				// KeyboardButton indexes are: 0 checked, 1 sound, 2 toggle, 3 vibrate.
				_checked = a.GetBoolean(0, false);
				// ToggleButton is read before RefreshCheckedState runs, so the first tint matches
				// the XML checked value.
				ToggleButton = a.GetBoolean(2, false);
				EnableVibrate = a.GetBoolean(3, true);
				EnableSound = a.GetBoolean(1, true);
			}
			finally
			{
				a.Recycle();
			}
			RefreshCheckedState();
		}

		public bool Checked
		{
			get => _checked;
			set
			{
				// An equal value returns early, so no tint change or event occurs.
				if (_checked == value) return;

				_checked = value;
				RefreshCheckedState();
				CheckedChanged?.Invoke(_checked);
			}
		}

		public bool ToggleButton { get; set; }

		public override bool PerformClick()
		{
			// Unlike the layout-based Button, there is no enabled check and no hint here.
			if (EnableVibrate) GuiHelper.Vibrate(Context);
			if (EnableSound && AppSettings.Sound) GuiHelper.ClickSound(Context);
			return base.PerformClick();
		}

		public override int[] OnCreateDrawableState(int extraSpace)
		{
			var drawableState = base.OnCreateDrawableState(extraSpace + 1);
			if (Checked)
			{
				MergeDrawableStates(drawableState, CheckedStateSet);
			}
			return drawableState;
		}

		public void Toggle()
		{
			Checked = !Checked;
		}

		private void RefreshCheckedState()
		{
			RefreshDrawableState();
			// Without ToggleButton the image keeps its own colors. Otherwise Checked true gives
			// text_selected and false gives text_default.
			if (ToggleButton) DrawableCompat.SetTint(Drawable, new Color(Context.GetColor(_checked ? Resource.Color.text_selected : Resource.Color.text_default)));
		}
	}
}
