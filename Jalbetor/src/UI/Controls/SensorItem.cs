/*
 * Shows one sensor cell: a row.column label derived from its index, an amplitude followed by a
 * unit text from resources, a probability with two decimals, and a background tint for its status.
 * The tint colors and unit text are read once in the constructor. InitLayout must run before
 * InitWidget, because InitWidget writes to the views that InitLayout finds.
 */
using Android.Content;
using Android.Support.V4.Graphics.Drawable;
using Android.Util;
using Android.Views;
using Android.Widget;
using CoreLibrary.Utils;

namespace Jalbetor.UI.Controls
{
	public class SensorItem : RelativeLayout
	{
		public enum Status
		{
			None,
			Success,
			Error
		}
		
		public SensorItem(Context context, int index) : base(context)
		{
			_sensorIndex = index;
			
			_defaultColor = context.GetColor(Resource.Color.window_deepest);
			_successColor = context.GetColor(Resource.Color.success);
			_errorColor = context.GetColor(Resource.Color.danger);
			_dbText = context.GetText(Resource.String.d);
			
			InitLayout();
			InitWidget();
		}
		
		#region Fields
		
		private readonly int _defaultColor;
		
		private readonly int _successColor;
		
		private readonly int _errorColor;
		
		private readonly string _dbText;
		
		private readonly int _sensorIndex;
		
		private ViewGroup _container;
		
		private TextView _fieldSensor;
		
		private TextView _fieldAmplitude;
		
		private TextView _fieldProbability;
		
		#endregion
		
		#region Methods
		
		protected void InitLayout()
		{
			Inflate(Context, Resource.Layout.kit_results_sensor, this);

			_container = FindViewById<ViewGroup>(Resource.Id.container);
			
			_fieldSensor = FindViewById<TextView>(Resource.Id.field_sensor);
			_fieldAmplitude = FindViewById<TextView>(Resource.Id.field_amplitude);
			_fieldProbability = FindViewById<TextView>(Resource.Id.field_probability);
		}
		
		protected void InitWidget()
		{
			// Eight sensors per column: index 10 gives column 1 and row 2, shown as "3.2".
			int col = _sensorIndex / 8;
			int row = _sensorIndex - col * 8;
			
			_fieldSensor.Text = (row + 1) + "." + (col + 1);
			
			SetStatus(Status.None);
		}
		
		public int Index => _sensorIndex;
		
		public void SetStatus(Status status)
		{
			// None, and any value not matched below, keep the default color.
			int color = _defaultColor;
			
			switch (status)
			{
				case Status.Success: color = _successColor; break;
				case Status.Error: color = _errorColor; break;
			}
			
			// Mutate gives this view its own drawable state, so the tint does not recolor other
			// views that share the same background resource.
			var background = DrawableCompat.Wrap(_container.Background).Mutate();
			DrawableCompat.SetTint(background, color);
			_container.Background = background;
		}
		
		public void SetAmplitudeAndProbability(int amplitude, float probability)
		{
			_fieldAmplitude.Text = $"{amplitude} {_dbText}";
			_fieldProbability.Text = MathHelper.FormatNumber(probability, 2);
		}
		
		#endregion
	}
}
