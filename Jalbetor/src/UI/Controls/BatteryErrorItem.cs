/*
 * Builds a list row that reports one battery fault: a header with the serial number and left/right
 * position, and below it a localized error message. The constructor stores all three inputs before
 * calling InitLayout and then InitWidget. InitWidget needs that order because it writes into the
 * two text views that InitLayout looks up in the inflated layout. Each enum value is mapped to a
 * string resource through a switch, and a value with no case yields an empty string rather than an
 * exception.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Jalbetor.Classes;
using Exception = System.Exception;

namespace Jalbetor.UI.Controls
{
	public class BatteryErrorItem : RelativeLayout
	{
		private readonly BatteryParser.ErrorEnum _error;
		private readonly BatteryParser.PositionEnum _position;
		private readonly string _serial;

		private TextView _fieldTitle;
		private TextView _fieldError;

		/// <summary>
		/// Values are kept in readonly fields because the row is built once and never updated; to
		/// show a different fault, create a new item.
		/// </summary>
		public BatteryErrorItem(Context context, string serial, BatteryParser.ErrorEnum error, BatteryParser.PositionEnum position) : base(context)
		{
			_serial = serial;
			_error = error;
			_position = position;

			InitLayout();
			InitWidget();
		}

		protected void InitLayout()
		{
			// Passing this as the root attaches the inflated children directly to this
			// RelativeLayout, so the FindViewById calls below search this row's own views.
			Inflate(Context, Resource.Layout.BatteryErrorItem, this);

			_fieldTitle = FindViewById<TextView>(Resource.Id.fieldTitle);
			_fieldError = FindViewById<TextView>(Resource.Id.fieldError);
		}

		protected void InitWidget()
		{
			// Example: serial "A12" at the left position gives "SN. A12 [<left text>]:"; an
			// unmapped position leaves the brackets empty, as in "SN. A12 []:".
			_fieldTitle.Text = "SN. " + _serial + " [" + GetPositionMessage(_position) + "]:";
			_fieldError.Text = GetErrorMessage(_error);
		}

		/// <summary>
		/// Maps each fault kind to its string resource; any value without a case falls to the
		/// default and shows an empty message instead of throwing.
		/// </summary>
		private string GetErrorMessage(BatteryParser.ErrorEnum error)
		{
			switch (error)
			{
				case BatteryParser.ErrorEnum.NotFound:
					return Context.GetText(Resource.String.battery_error_not_found);
				case BatteryParser.ErrorEnum.CellError:
					return Context.GetText(Resource.String.battery_error_cell_error);
				case BatteryParser.ErrorEnum.LowTemperature:
					return Context.GetText(Resource.String.battery_error_low_temperature);
				case BatteryParser.ErrorEnum.HighTemperature:
					return Context.GetText(Resource.String.battery_error_high_temperature);
				case BatteryParser.ErrorEnum.UnknownWarning:
					return Context.GetText(Resource.String.battery_error_unknown_warning);
				case BatteryParser.ErrorEnum.Overdischarge:
					return Context.GetText(Resource.String.battery_error_overdischarge);
				case BatteryParser.ErrorEnum.Overcharge:
					return Context.GetText(Resource.String.battery_error_overcharge);
				case BatteryParser.ErrorEnum.CellExchange:
					return Context.GetText(Resource.String.battery_error_cell_exchange);
				case BatteryParser.ErrorEnum.UknonwSafty:
					return Context.GetText(Resource.String.battery_error_uknown_safty);
				default:
					return "";
			}
		}

		/// <summary>
		/// Only Left and Right have labels; any other position returns an empty string, which still
		/// appears inside the brackets of the title.
		/// </summary>
		private string GetPositionMessage(BatteryParser.PositionEnum position)
		{
			switch (position)
			{
				case BatteryParser.PositionEnum.Left:
					return Context.GetText(Resource.String.battery_left_position);
				case BatteryParser.PositionEnum.Right:
					return Context.GetText(Resource.String.battery_right_position);
				default:
					return "";
			}
		}
	}
}
