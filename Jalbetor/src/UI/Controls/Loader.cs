/*
 * Dialog fragment showing a loading screen with an optional message, styled by LoaderDialog, with
 * no title and no focus. ShowLoading and HideLoading keep a _showing flag so repeated calls do not
 * show or dismiss twice. OnDismiss clears that flag when the dialog closes any other way. Message
 * can be set before the view exists and is applied again once the text view is found.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI.Controls
{
	public class Loader : Android.Support.V4.App.DialogFragment
	{
		public override bool Cancelable { get => base.Cancelable; set => base.Cancelable = value; }

		private TextView _text;
		private string _message;
		private bool _showing;

		public string Message
		{
			get => _message;
			set
			{
				_message = value;
				ApplyMessage();
			}
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			// The style is set before the base call so it applies to the dialog built afterwards.
			SetStyle(StyleNormal, Resource.Style.LoaderDialog);
			base.OnCreate(savedInstanceState);
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			var dialog = base.OnCreateDialog(savedInstanceState);
			dialog.Window.RequestFeature(WindowFeatures.NoTitle);
			// The window does not take input focus.
			dialog.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
			return dialog;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.fragment_loader, container);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			_text = view.FindViewById<TextView>(Resource.Id.text);
			ApplyMessage();
		}

		public void ShowLoading(Android.Support.V4.App.FragmentManager manager, string message = null)
		{
			// The message is updated even while already showing, so visible text changes in place.
			Message = message;
			if (_showing) return;
			Show(manager, "loader");
			_showing = true;
		}

		public void HideLoading()
		{
			if (!_showing) return;
			Dismiss();
			_showing = false;
		}

		public override void OnDismiss(IDialogInterface dialog)
		{
			base.OnDismiss(dialog);
			_showing = false;
		}

		private void ApplyMessage()
		{
			// Before OnViewCreated the value is only kept in _message and applied there.
			if (_text == null) return;
			if (!string.IsNullOrEmpty(_message))
			{
				_text.Visibility = ViewStates.Visible;
				_text.Text = _message;
			}
			else
			{
				// A null or empty message hides the text line entirely.
				_text.Visibility = ViewStates.Gone;
				_text.Text = "";
			}
		}
	}
}
