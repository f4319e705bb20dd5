/*
 * Widget showing a label and a value, inflated from view_text_widget. Both dim to half opacity
 * when disabled, and the widget's minimum height comes from default_element_size.
 */
using System.Text;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Jalbetor.UI.Controls
{
	public class TextWidget : Widget
	{
		private TextView _fieldValue;

		public TextWidget(Context context) : base(context)
		{
			InitWidget();
		}

		public TextWidget(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.TextWidget, 0, 0);
			try
			{
				// Text writes straight to _fieldValue, so InitLayout must already have run when
				// this executes.
				Text = a.GetString(0);
			}
			finally
			{
				a.Recycle();
				InitWidget();
			}
		}

		protected override void InitLayout()
		{
			Inflate(Context, Resource.Layout.view_text_widget, this);

			TitleField = FindViewById<TextView>(Resource.Id.text_label);
			_fieldValue = FindViewById<TextView>(Resource.Id.text_value);
		}

		protected void InitWidget()
		{
			SetMinimumHeight(Resources.GetDimensionPixelSize(Resource.Dimension.default_element_size));
		}

		public string Text
		{
			get => _fieldValue.Text;
			set => _fieldValue.Text = value;
		}

		/// <summary>
		/// Enabled sets both the label and the value to full opacity, and disabled sets both to
		/// 0.5.
		/// </summary>
		protected override void ApplyEnabled(bool enabled)
		{
			if (enabled)
			{
				TitleField.Alpha = 1f;
				_fieldValue.Alpha = 1f;
				return;
			}
			TitleField.Alpha = .5f;
			_fieldValue.Alpha = .5f;
		}
	}
}
