/*
 * Shows a transparent, non-focusable dialog fragment with the overall battery level and time, one
 * card per device, and an expandable list of battery faults, all filled from a BatteryParser
 * snapshot and the connection config. The nested Builder collects cancelability and the snapshot,
 * then either reuses the fragment already registered under TAG or creates a new one. A new
 * fragment has no views until OnViewCreated, so its first update is deferred to the Ready event
 * raised there. UpdateFromInfo can be called again once views exist and rebuilds both lists from
 * scratch. Show and Hide keep a _showing flag, so repeated calls are ignored and Shown/Hidden fire
 * once per transition.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Preferences;
using Jalbetor.Classes;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Util;
using CoreLibrary.Utils;
using Debug = System.Diagnostics.Debug;
using Fragment = Android.Support.V4.App.Fragment;
using View = Android.Views.View;

namespace Jalbetor.UI.Controls
{
	public class BatteryInfoDialog : DialogFragment
	{
		#region Builder
		
		/// <summary>
		/// Fluent helper: SetCancelable and SetInfo return the builder so calls chain, and Create
		/// applies the collected values to the dialog.
		/// </summary>
		public class Builder
		{
			#region Constructor
			
			public Builder(Context context)
			{
				_context = context;
				_cancelable = true;
			}
			
			#endregion
			
			#region Fields
			
			private readonly Context _context;
			
			private bool _cancelable;
			
			/// <summary>
			/// SetInfo must be called before Create, because UpdateFromInfo reads this snapshot's
			/// members directly.
			/// </summary>
			private BatteryParser _info;
			
			#endregion
			
			#region Methods
			
			public BatteryInfoDialog Create(bool force = false, bool waiting = true)
			{
				// The context must be an Activity that is also a FragmentActivity, otherwise these
				// casts throw InvalidCastException.
				FragmentManager manager = ((FragmentActivity) (Android.App.Activity) _context).SupportFragmentManager;
				
				// With force the lookup is skipped, so a fresh fragment is built even when one is
				// already registered under TAG.
				BatteryInfoDialog dialog = force
					? null
					: manager.FindFragmentByTag(TAG) as BatteryInfoDialog;
				
				if (dialog == null)
				{
					dialog = new BatteryInfoDialog(manager);
					// A new fragment has no inflated views yet, so its update waits for Ready from
					// OnViewCreated, while an existing one is updated at once.
					dialog.Ready += () => Update(dialog, waiting);
				}
				else Update(dialog, waiting);

				return dialog;
			}
			
			public Builder SetCancelable(bool value)
			{
				_cancelable = value;
				
				return this;
			}
			
			public Builder SetInfo(BatteryParser value)
			{
				_info = value;
				
				return this;
			}
			
			private void Update(BatteryInfoDialog dialog, bool waiting)
			{
				dialog.Cancelable = _cancelable;
				
				dialog.UpdateFromInfo(_info, waiting);
			}
			
			#endregion
		}
		
		#endregion
		
		public BatteryInfoDialog()
		{
		}

		/// <summary>
		/// Keeps the manager that Show later uses; the public parameterless constructor leaves it
		/// unset.
		/// </summary>
		protected BatteryInfoDialog(FragmentManager manager)
		{
			_manager = manager;
		}

		#region Constant
		
		/// <summary>
		/// Tag used both by Show and by Builder.Create's lookup, which is how an open dialog is
		/// found and reused.
		/// </summary>
		public const string TAG = "info_batteries";
		
		/// <summary>
		/// Replaces every time text while waiting is true.
		/// </summary>
		private const string EMPTY_TIME = "-h -m";
		
		#endregion
		
		#region Fields
		
		private readonly FragmentManager _manager;
		
		private SingleIconButton _openBtn;
		
		private TextView _levelNumber;
		
		private TextView _levelText;
		
		private LinearLayout _itemsContainer;
		
		private LinearLayout _errorsContainer;
		
		private ViewGroup _errorBlock;
		
		/// <summary>
		/// Set by Show and cleared by Hide, and guards both against repeated calls.
		/// </summary>
		private bool _showing;
		
		#endregion
		
		#region Properties
		
		public override bool Cancelable { get; set; } = true;

		public bool IsShowing => _showing;

		#endregion
		
		#region Events
		
		public event Action Shown;
		
		public event Action Hidden;
		
		/// <summary>
		/// Raised at the end of OnViewCreated, after every view field is assigned, so handlers may
		/// call UpdateFromInfo.
		/// </summary>
		protected event Action Ready;
		
		#endregion
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			// The style must be set before the dialog is built in OnCreateDialog, so it is applied
			// here.
			SetStyle(StyleNormal, Resource.Style.AppTheme_TransparentDialog);
			
			base.OnCreate(savedInstanceState);
		}
		
		public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			Android.App.Dialog dialog = base.OnCreateDialog(savedInstanceState);
			
			// NotFocusable keeps the window from taking input focus and lets touches outside it
			// reach the windows behind.
			dialog.Window.RequestFeature(WindowFeatures.NoTitle);
			dialog.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
			
			return dialog;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.dialog_batteries, container);
		}
		
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			
			// Tapping the root container hides the dialog only while Cancelable is true.
			view.FindViewById<ViewGroup>(Resource.Id.container).Click += (a, b) =>
			{
				if (Cancelable) Hide();
			};
			
			_openBtn = view.FindViewById<SingleIconButton>(Resource.Id.btn_open);
			_openBtn.Click += OpenBtnOnClick;
			
			_levelNumber = view.FindViewById<TextView>(Resource.Id.level_number);
			_levelText = view.FindViewById<TextView>(Resource.Id.level_text);
			_itemsContainer = view.FindViewById<LinearLayout>(Resource.Id.items_container);
			_errorsContainer = view.FindViewById<LinearLayout>(Resource.Id.errors_container);
			_errorBlock = view.FindViewById<ViewGroup>(Resource.Id.error_block);
			
			// Fault details start collapsed, and the open button toggles them.
			_errorBlock.Visibility = ViewStates.Gone;
			
			Ready?.Invoke();
		}

		public void Show()
		{
			if (_showing) return;
			
			// Registering under TAG lets a later Builder.Create find this instance.
			Show(_manager, TAG);
			
			_showing = true;
			
			Shown?.Invoke();
		}
		
		public void Hide()
		{
			if (!_showing) return;
			
			Dismiss();
			
			_showing = false;
			
			Hidden?.Invoke();
		}

		public void UpdateFromInfo(BatteryParser info, bool waiting = false)
		{
			ConnectionConfig config = MainApplication.ConfigConnection;
			
			// Общее
			
			_levelNumber.Text = info.Level + "%";
			
			// While waiting no time is computed; otherwise the charging flag picks the time to
			// full charge or the time remaining.
			_levelText.Text = !waiting
				? info.IsCharging
					? FormatTimeForCharging(info.ChargingTime)
					: FormatTimeForRemaining(info.TimeLeft)
				: EMPTY_TIME;
			
			// Ошибки
			
			bool hasErrors = false;
			
			// The fault list is rebuilt on every call, so entries from the previous snapshot
			// disappear.
			_errorsContainer.RemoveAllViews();

			// Master faults are listed only when a master is configured, and each side whose fault
			// is not None adds one item.
			if (config.Master != null)
			{
				if (info.ErrorMasterLeft != BatteryParser.ErrorEnum.None)
				{
					_errorsContainer.AddView(new BatteryErrorItem(Context, config.Master.Serial, info.ErrorMasterLeft, BatteryParser.PositionEnum.Left));
					hasErrors = true;
				}
				
				if (info.ErrorMasterRight != BatteryParser.ErrorEnum.None)
				{
					_errorsContainer.AddView(new BatteryErrorItem(Context, config.Master.Serial, info.ErrorMasterRight, BatteryParser.PositionEnum.Right));
					hasErrors = true;
				}
			}
			
			// Slave faults and cards appear only for the paired connection types.
			if (config.Slave != null)
			{
				if (config.Type == ConfigConnectionType.Horizontal
					|| config.Type == ConfigConnectionType.Vertical)
				{
					if (info.ErrorSlaveLeft != BatteryParser.ErrorEnum.None)
					{
						_errorsContainer.AddView(new BatteryErrorItem(Context, config.Slave.Serial, info.ErrorSlaveLeft, BatteryParser.PositionEnum.Left));
						hasErrors = true;
					}

					if (info.ErrorSlaveRight != BatteryParser.ErrorEnum.None)
					{
						_errorsContainer.AddView(new BatteryErrorItem(Context, config.Slave.Serial, info.ErrorSlaveRight, BatteryParser.PositionEnum.Right));
						hasErrors = true;
					}
				}
			}
			
			// Details stay expanded only if they were already expanded and faults remain, so with
			// no faults they collapse and new faults start collapsed.
			_errorBlock.Visibility = hasErrors && _errorBlock.Visibility == ViewStates.Visible
				? ViewStates.Visible
				: ViewStates.Gone;
			
			// Without faults there is nothing to open, so the button is hidden.
			_openBtn.Visibility = hasErrors ? ViewStates.Visible : ViewStates.Gone;

			// Cards are rebuilt the same way: one for the master, and one for the slave only under
			// the paired connection types.
			_itemsContainer.RemoveAllViews();
			
			if (config.Master != null)
			{
				_itemsContainer.AddView(new BatteryInfoItem(Context, config.Master.Serial, DeviceConnectionState.Master, info.LevelMaster, !waiting
					? info.ChargingMaster
						? FormatTimeForCharging(info.ChargingTimeMaster)
						: FormatTimeForRemaining(info.TimeLeftMaster)
					: EMPTY_TIME, info.WearLevelMaster));
			}
			
			if (config.Slave != null)
			{
				if (config.Type == ConfigConnectionType.Horizontal
					|| config.Type == ConfigConnectionType.Vertical)
				{
					_itemsContainer.AddView(new BatteryInfoItem(Context, config.Slave.Serial, DeviceConnectionState.Slave, info.LevelSlave, !waiting
						? info.ChargingSlave
							? FormatTimeForCharging(info.ChargingTimeSlave)
							: FormatTimeForRemaining(info.TimeLeftSlave)
						: EMPTY_TIME, info.WearLevelSlave));
				}
			}
		}

		/// <summary>
		/// Fills the resource's {time} placeholder with whole hours when at least one hour remains,
		/// otherwise with minutes: 135 gives "2h", 45 gives "45m".
		/// </summary>
		private string FormatTimeForCharging(int minutes)
		{
			int hours = minutes / 60;
			
			return Context.GetText(Resource.String.charging_time_left)
				.Replace("{time}", hours > 0
					? hours + "h"
					: minutes + "m");
		}
		
		/// <summary>
		/// Fills {time} with hours plus the leftover minutes, or with minutes alone under an hour:
		/// 135 gives "2h 15m", 45 gives "45m".
		/// </summary>
		private string FormatTimeForRemaining(int minutes)
		{
			int hours = minutes / 60;
			
			return Context.GetText(Resource.String.remaining)
				.Replace("{time}", (hours > 0 ? hours + "h " : "")
				                   + (minutes - hours * 60) + "m");
		}
		
		#region EventHandlers
		
		private void OpenBtnOnClick(object sender, EventArgs e)
		{
			_errorBlock.Visibility = _errorBlock.Visibility == ViewStates.Visible
				? ViewStates.Gone
				: ViewStates.Visible;
		}
		
		#endregion
	}
}
