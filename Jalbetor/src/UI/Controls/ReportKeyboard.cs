/*
 * Builds an on-screen keyboard in a popup for editing a report's title and text, with a picture
 * preview that can fill the popup. Key handlers edit whichever of the two fields last changed
 * focus, tracked in _field, and Show focuses the title field so keys have a target. Letter keys
 * follow the caps toggle, the insert toggle switches typing to overwrite, and the enter key passes
 * title and text to Done. A fullscreen toggle swaps the small preview and the keys for the
 * full-size picture.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;

namespace Jalbetor.UI.Controls
{
	public class ReportKeyboard : BaseKeyboard
	{
		public ReportKeyboard(Context context) : base(context)
		{
			InitLayout();
		}
		
		#region Fields
		
		/// <summary>
		/// Holds only the letter keys, so caps never changes the digits or symbols.
		/// </summary>
		private readonly List<KeyboardTextButton> _capsDependentButtons = new List<KeyboardTextButton>();
		
		/// <summary>
		/// When checked, TextBtnOnClick overwrites the character at the cursor instead of inserting
		/// before it.
		/// </summary>
		private KeyboardImageButton _insBtn;
		
		private EditText _fieldTitle;
		
		private EditText _fieldText;
		
		private ImageView _pictureView;
		
		private ImageView _pictureFullView;
		
		private ViewGroup _keysContainer;
		
		private SingleIconButton _btnFull;
		
		/// <summary>
		/// The field that key presses edit; it is set by FieldOnFocusChange and stays null until
		/// either field has a focus change.
		/// </summary>
		private EditText _field;
		
		#endregion
		
		#region Events
		
		/// <summary>
		/// Receives the title first, then the text.
		/// </summary>
		public event Action<string, string> Done;
		
		#endregion
		
		#region Methods
		
		private void InitLayout()
		{
			// Inflated without a parent; at the end of this method it becomes the popup's content.
			View view = View.Inflate(Context, Resource.Layout.kit_standard_keyboard, null);
			
			//Common
			
			_fieldTitle = view.FindViewById<EditText>(Resource.Id.field_title);
			// Suppresses the system soft keyboard so that only this keyboard edits the fields.
			_fieldTitle.ShowSoftInputOnFocus = false;
			_fieldTitle.FocusChange += FieldOnFocusChange;
			
			_fieldText = view.FindViewById<EditText>(Resource.Id.field_text);
			_fieldText.ShowSoftInputOnFocus = false;
			_fieldText.FocusChange += FieldOnFocusChange;
			
			_pictureView = view.FindViewById<ImageView>(Resource.Id.image);
			_pictureFullView = view.FindViewById<ImageView>(Resource.Id.image_fullscreen);
			
			_btnFull = view.FindViewById<SingleIconButton>(Resource.Id.btn_fullscreen);
			_btnFull.Click += ButtonFullOnClick;
			_btnFull.CheckedChanged += ButtonFullOnCheckedChanged;
			
			_keysContainer = view.FindViewById<ViewGroup>(Resource.Id.keys_container);
			
			//View
			
			ToggleFullscreen(_btnFull.Checked);
			
			//Keys
			
			view.FindViewById(Resource.Id.btn_enter).Click += (sender, args) =>
			{
				// Done gets both fields whichever one has focus, and the popup is then hidden only
				// when AutohideOnDone is set.
				Done?.Invoke(_fieldTitle.Text, _fieldText.Text);
				
				if (AutohideOnDone) Hide();
			};
			
			view.FindViewById(Resource.Id.btn_arr_left).Click += (sender, args) =>
			{
				// Moves the cursor one step left, clamped to 0..length so it stops at the start.
				int newpos = MathHelper.Clamp(_field.SelectionStart - 1, 0, _field.Text.Length);
				
				_field.SetSelection(newpos);
			};
			
			view.FindViewById(Resource.Id.btn_arr_right).Click += (sender, args) =>
			{
				// The clamp stops the cursor at Text.Length: at the end of "abc" it stays at 3.
				int newpos = MathHelper.Clamp(_field.SelectionStart + 1, 0, _field.Text.Length);
				
				_field.SetSelection(newpos);
			};
			
			KeyboardImageButton capsBtn = view.FindViewById<KeyboardImageButton>(Resource.Id.btn_caps);
			capsBtn.Click += (sender, args) =>
			{
				// Each click flips the caps state and recases every letter label at once.
				capsBtn.Checked = !capsBtn.Checked;
				
				foreach (KeyboardTextButton btn in _capsDependentButtons)
				{
					btn.Text = capsBtn.Checked
						? btn.Text.ToUpperInvariant()
						: btn.Text.ToLowerInvariant();
				}
			};
			
			view.FindViewById(Resource.Id.btn_back).Click += (sender, args) =>
			{
				// Removes the character before the cursor and steps back, so "abc" with the cursor
				// at 2 becomes "ac" with the cursor at 1. At position 0 nothing happens.
				int pos = _field.SelectionStart;
				
				if (pos > 0)
				{
					_field.Text = _field.Text.Remove(pos - 1, 1);
					_field.SetSelection(pos - 1);
				}
			};
			
			view.FindViewById(Resource.Id.btn_del).Click += (sender, args) =>
			{
				// Removes the character at the cursor and leaves the cursor in place. At the end
				// of the text nothing happens.
				int pos = _field.SelectionStart;
				
				if (_field.Text.Length > 0 && pos < _field.Text.Length)
				{
					_field.Text = _field.Text.Remove(pos, 1);
					_field.SetSelection(pos);
				}
			};
			
			_insBtn = view.FindViewById<KeyboardImageButton>(Resource.Id.btn_ins);
			// Only flips the checked state, which TextBtnOnClick reads on every key press.
			_insBtn.Click += (sender, args) => _insBtn.Checked = !_insBtn.Checked;
			
			KeyboardTextButton q = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_q);
			q.Click += TextBtnOnClick;
			_capsDependentButtons.Add(q);
			
			KeyboardTextButton w = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_w);
			w.Click += TextBtnOnClick;
			_capsDependentButtons.Add(w);
			
			KeyboardTextButton e = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_e);
			e.Click += TextBtnOnClick;
			_capsDependentButtons.Add(e);
			
			KeyboardTextButton r = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_r);
			r.Click += TextBtnOnClick;
			_capsDependentButtons.Add(r);
			
			KeyboardTextButton t = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_t);
			t.Click += TextBtnOnClick;
			_capsDependentButtons.Add(t);
			
			KeyboardTextButton y = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_y);
			y.Click += TextBtnOnClick;
			_capsDependentButtons.Add(y);
			
			KeyboardTextButton u = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_u);
			u.Click += TextBtnOnClick;
			_capsDependentButtons.Add(u);
			
			KeyboardTextButton i = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_i);
			i.Click += TextBtnOnClick;
			_capsDependentButtons.Add(i);
			
			KeyboardTextButton o = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_o);
			o.Click += TextBtnOnClick;
			_capsDependentButtons.Add(o);
			
			KeyboardTextButton p = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_p);
			p.Click += TextBtnOnClick;
			_capsDependentButtons.Add(p);
			
			KeyboardTextButton a = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_a);
			a.Click += TextBtnOnClick;
			_capsDependentButtons.Add(a);
			
			KeyboardTextButton s = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_s);
			s.Click += TextBtnOnClick;
			_capsDependentButtons.Add(s);
			
			KeyboardTextButton d = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_d);
			d.Click += TextBtnOnClick;
			_capsDependentButtons.Add(d);
			
			KeyboardTextButton f = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_f);
			f.Click += TextBtnOnClick;
			_capsDependentButtons.Add(f);
			
			KeyboardTextButton g = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_g);
			g.Click += TextBtnOnClick;
			_capsDependentButtons.Add(g);
			
			KeyboardTextButton h = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_h);
			h.Click += TextBtnOnClick;
			_capsDependentButtons.Add(h);
			
			KeyboardTextButton j = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_j);
			j.Click += TextBtnOnClick;
			_capsDependentButtons.Add(j);
			
			KeyboardTextButton k = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_k);
			k.Click += TextBtnOnClick;
			_capsDependentButtons.Add(k);
			
			KeyboardTextButton l = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_l);
			l.Click += TextBtnOnClick;
			_capsDependentButtons.Add(l);
			
			KeyboardTextButton z = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_z);
			z.Click += TextBtnOnClick;
			_capsDependentButtons.Add(z);
			
			KeyboardTextButton x = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_x);
			x.Click += TextBtnOnClick;
			_capsDependentButtons.Add(x);
			
			KeyboardTextButton c = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_c);
			c.Click += TextBtnOnClick;
			_capsDependentButtons.Add(c);
			
			KeyboardTextButton v = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_v);
			v.Click += TextBtnOnClick;
			_capsDependentButtons.Add(v);
			
			KeyboardTextButton b = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_b);
			b.Click += TextBtnOnClick;
			_capsDependentButtons.Add(b);
			
			KeyboardTextButton n = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_n);
			n.Click += TextBtnOnClick;
			_capsDependentButtons.Add(n);
			
			KeyboardTextButton m = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_m);
			m.Click += TextBtnOnClick;
			_capsDependentButtons.Add(m);
			
			// Digits and symbols share the text handler but are not added to the caps list.
			KeyboardTextButton k1 = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_1);
			k1.Click += TextBtnOnClick;
			
			KeyboardTextButton k2 = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_2);
			k2.Click += TextBtnOnClick;
			
			KeyboardTextButton k3 = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_3);
			k3.Click += TextBtnOnClick;
			
			KeyboardTextButton k4 = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_4);
			k4.Click += TextBtnOnClick;
			
			KeyboardTextButton k5 = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_5);
			k5.Click += TextBtnOnClick;
			
			KeyboardTextButton k6 = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_6);
			k6.Click += TextBtnOnClick;
			
			KeyboardTextButton k7 = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_7);
			k7.Click += TextBtnOnClick;
			
			KeyboardTextButton k8 = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_8);
			k8.Click += TextBtnOnClick;
			
			KeyboardTextButton k9 = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_9);
			k9.Click += TextBtnOnClick;
			
			KeyboardTextButton k0 = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_0);
			k0.Click += TextBtnOnClick;
			
			KeyboardTextButton hyphen = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_hyph);
			hyphen.Click += TextBtnOnClick;
			
			KeyboardTextButton slash = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_slash);
			slash.Click += TextBtnOnClick;
			
			KeyboardTextButton brOpened = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_brop);
			brOpened.Click += TextBtnOnClick;
			
			KeyboardTextButton brClosed = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_brcl);
			brClosed.Click += TextBtnOnClick;
			
			KeyboardTextButton under = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_under);
			under.Click += TextBtnOnClick;
			
			KeyboardTextButton prime = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_prime);
			prime.Click += TextBtnOnClick;
			
			KeyboardTextButton plus = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_plus);
			plus.Click += TextBtnOnClick;
			
			KeyboardTextButton star = view.FindViewById<KeyboardTextButton>(Resource.Id.btn_star);
			star.Click += TextBtnOnClick;
			
			// Showing the popup displays and measures this view.
			Popup.ContentView = view;
		}

		/// <summary>
		/// Shows the text under an empty title, keeping the picture that was shown last.
		/// </summary>
		public override void Show(string text = "")
		{
			Show(null, "", text);
		}

		public void Show(Bitmap image, string title, string text = "")
		{
			PageContent container = ((MainActivity)Context).PageContent;
			
			// Unspecified specs measure the content at its natural size, which the centering below
			// needs.
			Popup.ContentView.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
				View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
			
			// A drop-down is placed below its anchor, so subtracting the container height lifts
			// the popup to the container's top before centering. With a 1000x800 container and
			// 600x400 content, x is 200 and y is 200 - 800 = -600, which puts the popup 200 below
			// the container's top.
			Popup.ShowAsDropDown(container, (container.Width - Popup.ContentView.MeasuredWidth) / 2, (container.Height - Popup.ContentView.MeasuredHeight) / 2 - container.Height, GravityFlags.NoGravity);
			
			_fieldTitle.Text = !string.IsNullOrEmpty(title) ? title : "";
			// Puts the cursor at the end so typing appends.
			_fieldTitle.SetSelection(_fieldTitle.Text.Length);
			
			_fieldText.Text = !string.IsNullOrEmpty(text) ? text : "";
			_fieldText.SetSelection(_fieldText.Text.Length);
			
			if (image != null)
			{
				// Scales to 400 pixels wide and keeps the aspect ratio: 800x600 gives a height of
				// 300. Multiplying before dividing keeps integer precision.
				int height = 400 * image.Height / image.Width;
			
				_pictureView.SetImageBitmap(Bitmap.CreateScaledBitmap(image, 400, height, false));
				// The full-size view gets its own copy of the bitmap.
				_pictureFullView.SetImageBitmap(Bitmap.CreateBitmap(image));
			}
			
			// Focusing the title makes it, through FieldOnFocusChange, the field that the keys
			// edit.
			_fieldTitle.RequestFocus();
			
			// The fullscreen toggle keeps its state between shows, and that state is applied again
			// here.
			ToggleFullscreen(_btnFull.Checked);
		}
		
		private void ToggleFullscreen(bool fullscreen)
		{
			if (fullscreen)
			{
				// Fullscreen hides the small preview and the keys, leaving only the full-size
				// picture.
				_pictureView.Visibility = _keysContainer.Visibility = ViewStates.Gone;
				_pictureFullView.Visibility = ViewStates.Visible;
			}
			else
			{
				_pictureView.Visibility = _keysContainer.Visibility = ViewStates.Visible;
				_pictureFullView.Visibility = ViewStates.Gone;
			}
		}
		
		#endregion
		
		#region EventHandlers
		
		/// <summary>
		/// Inserts the key's label at the cursor and moves the cursor one step. In insert mode the
		/// character under the cursor is removed first unless the cursor is at the end. For "abc"
		/// with the cursor at 1, key "x" gives "axbc", or "axc" in overwrite mode.
		/// </summary>
		private void TextBtnOnClick(object sender, EventArgs e)
		{
			KeyboardTextButton btn = (KeyboardTextButton) sender;

			int pos = _field.SelectionStart;

			if (_insBtn.Checked
				&& pos < _field.Text.Length) _field.Text = _field.Text.Remove(pos, 1);
			
			_field.Text = _field.Text.Insert(pos, btn.Text);
			_field.SetSelection(pos + 1);
		}
		
		/// <summary>
		/// Fires on both gaining and losing focus, so _field is whichever field changed focus last.
		/// </summary>
		private void FieldOnFocusChange(object sender, View.FocusChangeEventArgs e)
		{
			_field = (EditText) sender;
		}
		
		private void ButtonFullOnClick(object sender, EventArgs e)
		{
			_btnFull.Toggle();
		}
		
		private void ButtonFullOnCheckedChanged(bool state)
		{
			ToggleFullscreen(state);
		}
		
		#endregion
	}
}
