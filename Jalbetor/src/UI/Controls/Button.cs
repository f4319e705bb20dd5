/*
 * Base for a checkable button built on a RelativeLayout. Subclasses supply ApplyEnabled to show
 * the enabled state, and this class keeps the checked flag, swaps the background and adds click
 * feedback. Checked, DefaultBackground, InnerBackground and OuterBackground all go through
 * RefreshCheckedState. That method rebuilds the drawable state and, while the default background
 * is on, picks the inner drawable when checked and the outer one otherwise. PerformClick vibrates
 * first. It then either plays a sound and clicks through when enabled, or shows HintText in an
 * alert when disabled.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content.Res;
using Jalbetor.Utils;

namespace Jalbetor.UI.Controls
{
	public abstract class Button : RelativeLayout, Android.Widget.ICheckable
	{
		private bool _checked;
		/// <summary>
		/// Called by the Enabled setter on every assignment, even when the value does not change.
		/// </summary>
		protected abstract void ApplyEnabled(bool enabled);

		private bool _enabled = true;
		private bool _defaultBackground = true;
		private int _innerBg = Resource.Drawable.padding_button_background;
		private int _outerBg = Resource.Drawable.current_background_selector;

		public bool EnableVibrate { get; set; } = true;

		public bool EnableSound { get; set; } = true;

		public event Action<bool> CheckedChanged;

		private static readonly int[] CHECKED_STATE_SET = { Android.Resource.Attribute.StateChecked };

		protected Button(Context context) : base(context)
		{
			RefreshCheckedState();
		}

		protected Button(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Button, 0, 0);
			try {
				// Attribute indexes in the Button styleable are: 0 enabled, 1 checked, 2 default
				// background, 3 hint, 4 sound, 5 vibrate. The field is assigned directly, so
				// ApplyEnabled is not called for the XML value here.
				_enabled = a.GetBoolean(0, true);
				_checked = a.GetBoolean(1, false);
				_defaultBackground = a.GetBoolean(2, true);
				EnableVibrate = a.GetBoolean(5, true);
				EnableSound = a.GetBoolean(4, true);
				HintText = a.GetString(3);
			}
			finally {
				a.Recycle();
			}
			RefreshCheckedState();
		}

		public override bool Enabled
		{
			get => _enabled;
			set
			{
				_enabled = value;
				ApplyEnabled(value);
			}
		}

		public bool Checked
		{
			get => _checked;
			set
			{
				// An equal value returns early, so neither the background refresh nor
				// CheckedChanged fires.
				if (_checked == value) return;

				_checked = value;
				RefreshCheckedState();
				CheckedChanged?.Invoke(_checked);
			}
		}

		public bool DefaultBackground
		{
			get => _defaultBackground;
			set
			{
				_defaultBackground = value;
				// Turning it on re-applies the inner or outer drawable by checked state; turning
				// it off clears the background with resource 0.
				if (_defaultBackground) RefreshCheckedState();
				else SetBackgroundResource(0);
			}
		}

		public int InnerBackground
		{
			protected get => _innerBg;
			set
			{
				_innerBg = value;
				RefreshCheckedState();
			}
		}

		public int OuterBackground
		{
			protected get => _outerBg;
			set
			{
				_outerBg = value;
				RefreshCheckedState();
			}
		}

		public string HintText { get; set; }

		public override bool PerformClick()
		{
			// Vibration happens even when disabled, while the sound also needs the global
			// AppSettings.Sound switch.
			if (EnableVibrate) GuiHelper.Vibrate(Context);
			if (Enabled)
			{
				if (EnableSound && AppSettings.Sound) GuiHelper.ClickSound(Context);
				return base.PerformClick();
			}
			else if (!String.IsNullOrEmpty(HintText))
			{
				Alert.Show(Context, HintText);
			}

			// A disabled click never reaches base.PerformClick, so click listeners do not run.
			return false;
		}

		protected override int[] OnCreateDrawableState(int extraSpace)
		{
			// One extra slot is reserved so MergeDrawableStates can append state_checked for
			// selector drawables.
			var drawableState = base.OnCreateDrawableState(extraSpace + 1);
			if (Checked)
			{
				MergeDrawableStates(drawableState, CHECKED_STATE_SET);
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
			// For example, checked with the defaults gives padding_button_background, and
			// unchecked gives current_background_selector.
			if (_defaultBackground) SetBackgroundResource(_checked ? InnerBackground : OuterBackground);
		}
	}
}
