/*
 * Builds a list row with one battery's state: an icon chosen by its connection role, the charge
 * percentage, the serial, a time string and a health percentage. The constructor stores the
 * values, inflates the layout and then fills the views, in that order, because InitWidget writes
 * into views that InitLayout finds.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Jalbetor.Classes;

namespace Jalbetor.UI.Controls
{
	public class BatteryInfoItem : RelativeLayout
	{
		private readonly DeviceConnectionState _state;
		private readonly string _serial;
		private readonly int _level;
		private readonly string _time;
		private readonly int _wearLevel;

		private ImageView _iconType;
		private TextView _fieldSerial;
		private TextView _fieldMainLevel;
		private TextView _fieldMainText;
		private TextView _fieldWearLevel;

		public BatteryInfoItem(Context context, string serial, DeviceConnectionState state, int level, string time, int wearLevel) : base(context)
		{
			_state = state;
			_serial = serial;
			_level = level;
			_time = time;
			_wearLevel = wearLevel;

			InitLayout();
			InitWidget();
		}

		protected void InitLayout()
		{
			Inflate(Context, Resource.Layout.BatteryInfoItem, this);

			_iconType = FindViewById<ImageView>(Resource.Id.iconType);
			_fieldSerial = FindViewById<TextView>(Resource.Id.fieldSerial);
			_fieldMainLevel = FindViewById<TextView>(Resource.Id.fieldMainLevel);
			_fieldMainText = FindViewById<TextView>(Resource.Id.fieldMainText);
			_fieldWearLevel = FindViewById<TextView>(Resource.Id.fieldWearLevel);
		}

		protected void InitWidget()
		{
			// Starts from the first icon so that any state other than Master or Slave still shows
			// a picture.
			var icon = Resource.Drawable.ic_small_battery;
			switch (_state)
			{
				case DeviceConnectionState.Master:
					icon = Resource.Drawable.ic_small_battery;
					break;
				case DeviceConnectionState.Slave:
					icon = Resource.Drawable.ic_small_battery2;
					break;
			}
			_iconType.SetImageResource(icon);

			// The level is shown as given, with no clamping, so 57 becomes "57%".
			_fieldMainLevel.Text = _level + "%";
			// The wear value is inverted to show remaining health: a wear of 20 is shown as "80%".
			_fieldWearLevel.Text = (100 - _wearLevel) + "%";
			_fieldSerial.Text = "SN. " + _serial;
			_fieldMainText.Text = _time;
		}
	}
}
