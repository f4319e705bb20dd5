/*
 * Shows the app-mode tabs and a battery indicator. The tab group is checked from AppSettings.Mode
 * at startup, and the user's later picks go to ConfigManager.OnAppModeChanged. Battery readings
 * for master and slave pass through a BatteryParser, and SetBattery posts a redraw to the UI
 * thread only when a shown value changes. A one-shot 30-second timer marks a waiting period after
 * connecting or after the adapter state changes. That waiting flag goes to the battery dialog,
 * which a click on the battery area opens only while connected.
 */
using System;

using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using CommunicationShared;

using Jalbetor.Classes;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;

namespace Jalbetor.UI
{
    public class StatusBar : RelativeLayout
    {
        /// <summary>
        /// In milliseconds, so the waiting period lasts 30 seconds.
        /// </summary>
        private const int WAITING_DELAY = 30000;

        private TabsCheckableLayout _modeGroup;
        private ImageView _batteryIcon;
        private ImageView _batteryChargingIcon;
        private Android.Views.Animations.AlphaAnimation _batteryAnimation;

        private BatteryInfoDialog _batteryDialog;
        private BatteryParser _battery;
        /// <summary>
        /// Copy of _waiting taken at the previous SetBattery call. It lets SetBattery redraw once
        /// the waiting period has ended, even when the battery values are unchanged, because the
        /// timer handler does not redraw anything itself.
        /// </summary>
        private bool _waitingSaved;
        private bool _waiting;
        private System.Timers.Timer _waitingTimer;

        public StatusBar(Context context) : base(context)
        {
            InitLayout();
            InitWidget();
        }

        public StatusBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitLayout();
            InitWidget();
        }

        protected void InitLayout()
        {
            Inflate(Context, Resource.Layout.jalbetor_status_bar, this);

            _modeGroup = FindViewById<TabsCheckableLayout>(Resource.Id.statusBarAppMode);

            SingleIconButton ascanMode = FindViewById<SingleIconButton>(Resource.Id.statusBarModeAscan);
            SingleIconButton bscanMode = FindViewById<SingleIconButton>(Resource.Id.statusBarModeBscan);
            SingleIconButton crackMode = FindViewById<SingleIconButton>(Resource.Id.statusBarModeCrack);
            SingleIconButton mapMode = FindViewById<SingleIconButton>(Resource.Id.statusBarModeMap);
            SingleIconButton setupMode = FindViewById<SingleIconButton>(Resource.Id.statusBarModeSetup);

            // A chained assignment, so all five mode buttons get the same background.
            ascanMode.InnerBackground = bscanMode.InnerBackground = crackMode.InnerBackground = mapMode.InnerBackground = setupMode.InnerBackground =
                Resource.Drawable.jalbetor_button_bg_light;

            ascanMode.OuterBackground = bscanMode.OuterBackground = crackMode.OuterBackground = mapMode.OuterBackground = setupMode.OuterBackground =
                Resource.Color.jalbetor_color_black;

            SingleIconButton iconChargerCore1 = FindViewById<SingleIconButton>(Resource.Id.statusBarIconChargerCore1);
            SingleIconButton iconChargerCore2 = FindViewById<SingleIconButton>(Resource.Id.statusBarIconChargerCore2);

            iconChargerCore1.InnerBackground =
                iconChargerCore2.InnerBackground = Resource.Drawable.jalbetor_button_bg_light;

            iconChargerCore1.OuterBackground =
                iconChargerCore2.OuterBackground = Resource.Color.jalbetor_color_black;

            // Make static buttons not clickable
            iconChargerCore1.Enabled = iconChargerCore2.Enabled = false;

            _batteryIcon = FindViewById<ImageView>(Resource.Id.statusBarBatteryIcon);
            _batteryChargingIcon = FindViewById<ImageView>(Resource.Id.statusBarBatteryChargingIcon);

            // Fades between opaque and transparent with a single-cycle interpolator, reversing and
            // repeating without end, which gives a continuous blink for the charging icon.
            _batteryAnimation = new Android.Views.Animations.AlphaAnimation(1, 0)
            {
                RepeatMode = Android.Views.Animations.RepeatMode.Reverse,
                RepeatCount = -1,
                Duration = 1250,
                Interpolator = new Android.Views.Animations.CycleInterpolator(1)
            };

            FindViewById<ViewGroup>(Resource.Id.statusBarBatteryContainer).Click += BatteryContainerOnClick;
        }

        protected void InitWidget()
        {
            // With AutoReset false the timer fires once per Start, so each waiting period ends on
            // its own.
            _waitingTimer = new System.Timers.Timer(WAITING_DELAY)
            {
                AutoReset = false
            };
            _waitingTimer.Elapsed += WaitingTimerOnElapsed;
            
            _battery = new BatteryParser();
            _battery.Parse();
            // Called directly here, whereas SetBattery posts it through RunOnUiThread.
            UpdateBattery();
            // Applies the current connection type to the mode buttons before the first real
            // update.
            OnConnectionConfigChanged(MainApplication.ConfigConnection);

            // Check runs before the handler is attached, so the initial selection is not reported
            // to ConfigManager.
            _modeGroup.Check(GetButtonIdByMode(AppSettings.Mode));
            _modeGroup.CheckedChanged += AppModeOnCheckedChanged;
        }

        public void OnConnected()
        {
            WaitForBatteryInfo();
        }

        public void OnConnectionConfigChanged(ConnectionConfig config)
        {
            SingleIconButton crackMode = _modeGroup.FindViewById<SingleIconButton>(Resource.Id.statusBarModeCrack);
            SingleIconButton bscanMode = FindViewById<SingleIconButton>(Resource.Id.statusBarModeBscan);
            SingleIconButton mapMode = FindViewById<SingleIconButton>(Resource.Id.statusBarModeMap);
            // Only a Single connection enables the B-scan, map and crack tabs. A-scan and setup
            // are not touched.
            bool isSingle = config.Type == ConfigConnectionType.Single;

            bscanMode.Enabled = mapMode.Enabled =
                crackMode.Enabled = isSingle;
        }

        public void SelectMode(ModeOption mode)
        {
            // Uses the same tab group whose CheckedChanged handler is attached in InitWidget.
            _modeGroup.Check(GetButtonIdByMode(mode));
        }

        public void SetBattery(BatteryInfo master, BatteryInfo slave)
        {
            // The old values are saved before Parse overwrites them, so the comparison below can
            // detect changes.
            int oldLevel = _battery.Level;
            bool oldAdapterConnected = _battery.AdapterConnected;
            bool oldIsCharging = _battery.IsCharging;

            bool oldWaitingSaved = _waitingSaved;
            // Example: waiting was true on the last call and the timer has since expired. Then
            // oldWaitingSaved is true and _waitingSaved is false, so the redraw runs even with the
            // same level.
            _waitingSaved = _waiting;

            _battery.MasterInfo = master;
            _battery.SlaveInfo = slave;
            _battery.Parse();

            // Plugging or unplugging the adapter restarts the waiting period.
            if (_battery.AdapterConnected != oldAdapterConnected)
            {
                WaitForBatteryInfo();
            }

            if (_battery.Level != oldLevel
                    || _battery.IsCharging != oldIsCharging
                    || _battery.AdapterConnected != oldAdapterConnected
                    || oldWaitingSaved != _waitingSaved)
            {
                ((Activity) Context).RunOnUiThread(UpdateBattery);
            }
        }

        public void SetMasterBattery(BatteryInfo battery)
        {
            // Keeps the slave's last reading and replaces only the master's.
            SetBattery(battery, _battery.SlaveInfo);
        }

        public void SetSlaveBattery(BatteryInfo battery)
        {
            SetBattery(_battery.MasterInfo, battery);
        }

        protected void UpdateBattery()
        {
            // A level of zero or below is passed as -1. For example, 0 becomes -1 and 45 stays 45.
            int iconResource = GuiHelper.GetBatteryIcon(_battery.Level > 0 ? _battery.Level : -1);
            ViewStates chargerVisibility = _battery.AdapterConnected ? ViewStates.Visible : ViewStates.Gone;
            bool isCharging = _battery.IsCharging;

            _batteryIcon.SetImageResource(iconResource);
            _batteryChargingIcon.Visibility = chargerVisibility;

            // The animation starts only when none is attached, so repeated updates do not restart
            // the blink. It is cleared once charging stops.
            if (isCharging && _batteryChargingIcon.Animation == null)
            {
                _batteryChargingIcon.StartAnimation(_batteryAnimation);
            }
            else if (!isCharging && _batteryChargingIcon.Animation != null)
            {
                _batteryChargingIcon.ClearAnimation();
            }

            // The dialog is refreshed only while it is showing.
            if (_batteryDialog != null && _batteryDialog.IsShowing)
            {
                _batteryDialog.UpdateFromInfo(_battery, _waiting);
            }
        }

        private int GetButtonIdByMode(ModeOption mode)
        {
            // Stays -1 for any mode without a tab.
            int result = -1;

            switch (mode)
            {
                case ModeOption.Ascan:
                    result = Resource.Id.statusBarModeAscan;
                    break;

                case ModeOption.Bscan:
                    result = Resource.Id.statusBarModeBscan;
                    break;

                case ModeOption.Map:
                    result = Resource.Id.statusBarModeMap;
                    break;

                case ModeOption.Setup:
                    result = Resource.Id.statusBarModeSetup;
                    break;

                case ModeOption.Crack:
                    result = Resource.Id.statusBarModeCrack;
                    break;
            }

            return result;
        }

        private ModeOption GetModeByButtonId(int id)
        {
            // Any unknown id falls back to Bscan.
            ModeOption result = ModeOption.Bscan;

            switch (id)
            {
                case Resource.Id.statusBarModeAscan:
                    result = ModeOption.Ascan;
                    break;

                case Resource.Id.statusBarModeBscan:
                    result = ModeOption.Bscan;
                    break;

                case Resource.Id.statusBarModeMap:
                    result = ModeOption.Map;
                    break;

                case Resource.Id.statusBarModeSetup:
                    result = ModeOption.Setup;
                    break;

                case Resource.Id.statusBarModeCrack:
                    result = ModeOption.Crack;
                    break;
            }

            return result;
        }

        private void WaitForBatteryInfo()
        {
            // Stop before Start makes each call restart the full 30-second countdown.
            _waitingTimer.Stop();
            _waiting = true;
            _waitingTimer.Start();
        }

        private void AppModeOnCheckedChanged(int id)
        {
            var activity = (MainActivity) Context;
            activity.ConfigManager.OnAppModeChanged(GetModeByButtonId(id));
        }

        /// <summary>
        /// Runs on the timer's thread and only clears the flag. The display picks up the change on
        /// the next SetBattery through _waitingSaved.
        /// </summary>
        private void WaitingTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _waiting = false;
        }

        private void BatteryContainerOnClick(object sender, EventArgs e)
        {
            var activity = (MainActivity) Context;
            
            // Clicks are ignored while there is no connection.
            if (!activity.ConnectionManager.IsConnected)
            {
                return;
            }

            // A new dialog is built on each click, and the field then refers to the latest one,
            // which UpdateBattery refreshes.
            var builder = new BatteryInfoDialog.Builder(Context);
            builder.SetCancelable(true).SetInfo(_battery);

            _batteryDialog = builder.Create(false, _waiting);
            _batteryDialog.Show();
        }
    }
}
