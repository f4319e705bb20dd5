/*
 * Keyboard text key with the same checked, toggle and click behaviour as the image key, but it
 * shows state through text color. RefreshState runs after construction, after each real change of
 * Checked and after every Enabled assignment. It rebuilds the drawable state and sets the
 * disabled, selected or default color, in that priority.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Content.Res;
using Jalbetor.Utils;

namespace Jalbetor.UI.Controls
{
	public class KeyboardTextButton : AppCompatButton, Android.Widget.ICheckable
	{
		private bool _checked;
		public bool EnableVibrate { get; set; } = true;
		public bool EnableSound { get; set; } = true;

		public event Action<bool> CheckedChanged;

		private static readonly int[] CheckedStateSet = { Android.Resource.Attribute.StateChecked };

		protected KeyboardTextButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public KeyboardTextButton(Context context) : base(context)
		{
			RefreshState();
		}

		public KeyboardTextButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.KeyboardButton, 0, 0);
			try {
				// From the KeyboardButton styleable this reads 0 checked, 1 sound and 3 vibrate;
				// index 2 is not read.
				_checked = a.GetBoolean(0, false);
				EnableVibrate = a.GetBoolean(3, true);
				EnableSound = a.GetBoolean(1, true);
			}
			finally {
				a.Recycle();
			}
			RefreshState();
		}

		public bool Checked
		{
			get => _checked;
			set
			{
				if (_checked == value) return;

				_checked = value;
				RefreshState();
				CheckedChanged?.Invoke(_checked);
			}
		}

		public override bool Enabled
		{
			get => base.Enabled;
			set
			{
				base.Enabled = value;
				// Recoloring on every assignment keeps the text color in step with the enabled
				// state.
				RefreshState();
			}
		}

		public override bool PerformClick()
		{
			if (EnableVibrate) GuiHelper.Vibrate(Context);
			if (EnableSound && AppSettings.Sound) GuiHelper.ClickSound(Context);
			return base.PerformClick();
		}

		protected override int[] OnCreateDrawableState(int extraSpace)
		{
			// One extra slot is reserved so state_checked can be merged in.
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

		protected void RefreshState()
		{
			RefreshDrawableState();
			// Disabled wins over checked. For example, a checked but disabled key shows
			// text_disabled, and becomes text_selected when re-enabled.
			if (!Enabled)
			{
				SetTextColor(new Color(Context.GetColor(Resource.Color.text_disabled)));
			}
			else if (_checked)
			{
				SetTextColor(new Color(Context.GetColor(Resource.Color.text_selected)));
			}
			else
			{
				SetTextColor(new Color(Context.GetColor(Resource.Color.text_default)));
			}
		}
	}
}
