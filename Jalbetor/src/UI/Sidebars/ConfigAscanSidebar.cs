/*
 * Builds the A-scan settings sidebar: it inflates the layout, fills each widget from the
 * application's current configuration, and passes every user edit to Activity.ConfigManager as a
 * typed value. When a setting changes elsewhere, the public On…Changed methods write the new value
 * into the matching widget with that widget's handler detached, so the update is not sent back to
 * ConfigManager. Analog gain, TGC, TGC delay, periods and measurement mode are loaded from
 * whichever config is current (mode, B-scan, crack or map), and their handlers are attached or
 * detached as one group. The connection type sets the transmitter and receiver keypads and
 * maximums. The measurement mode decides which of the two transmitter widgets is shown.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Views;
using CoreLibrary;
using CoreLibrary.Utils;
using Jalbetor.Classes;
using Jalbetor.Ogl.Compute;
using Jalbetor.UI.Controls;

namespace Jalbetor.UI.Sidebars
{
	public class ConfigAscanSidebar : ASidebar
	{
		private CollectionSelect _strobeWidget;
		private CollectionSelect _algorithmWidget;
		private CollectionSelect _representationWidget;
		private NumericUpDown _analogGainWidget;
		private NumericUpDown _tgcWidget;
		private NumericUpDown _tgcDelayWidget;
		private NumericUpDown _periodsNumberWidget;
		private NumericUpDown _averageCountWidget;
		private NumericUpDown _softwareGainWidget;
		private CollectionSelect _measurementModeWidget;
		private Switcher _arableViewWidget;
		private Switcher _tgcEnableWidget;
		private NumericUpDown _trQuadroWidget;
		private NumericUpDown _trSingleWidget;
		private NumericUpDown _rcWidget;
		private NumericUpDown _viewGateWidget;
		/// <summary>
		/// True while the five shared-setting handlers are subscribed.
		/// Add/RemoveWidgetsEventListener check it, so calling either one twice never subscribes or
		/// unsubscribes a handler twice.
		/// </summary>
		private bool _listenersAttached;

		/// <summary>
		/// The layout must be inflated first, because InitParams uses the widget fields that
		/// InitLayout fills through FindViewById.
		/// </summary>
		public ConfigAscanSidebar(Context context) : base(context)
		{
			InitLayout();
			InitParams();
		}

		private void InitLayout()
		{
			Inflate(Context, Resource.Layout.sidebar_cfg_ascan, this);

			_strobeWidget = FindViewById<CollectionSelect>(Resource.Id.strobe);
			_algorithmWidget = FindViewById<CollectionSelect>(Resource.Id.algorithm);
			_representationWidget = FindViewById<CollectionSelect>(Resource.Id.representation);
			_analogGainWidget = FindViewById<NumericUpDown>(Resource.Id.analog_gain);
			_tgcWidget = FindViewById<NumericUpDown>(Resource.Id.tgc);
			_tgcDelayWidget = FindViewById<NumericUpDown>(Resource.Id.tgc_delay);
			_periodsNumberWidget = FindViewById<NumericUpDown>(Resource.Id.periods_number);
			_softwareGainWidget = FindViewById<NumericUpDown>(Resource.Id.software_gain);
			_averageCountWidget = FindViewById<NumericUpDown>(Resource.Id.average_count);
			_measurementModeWidget = FindViewById<CollectionSelect>(Resource.Id.measurement_mode);
			_arableViewWidget = FindViewById<Switcher>(Resource.Id.arable_view);
			_tgcEnableWidget = FindViewById<Switcher>(Resource.Id.tgc_enable);
			_viewGateWidget = FindViewById<NumericUpDown>(Resource.Id.view_gate);
			_trQuadroWidget = FindViewById<NumericUpDown>(Resource.Id.tr_quadro);
			_trSingleWidget = FindViewById<NumericUpDown>(Resource.Id.tr_single);
			_rcWidget = FindViewById<NumericUpDown>(Resource.Id.rc);
		}

		/// <summary>
		/// Widget values are written before any handler is subscribed, so filling the sidebar on
		/// startup makes no ConfigManager calls.
		/// </summary>
		private void InitParams()
		{
			ApplyConfig(MainApplication.CurrentConfig);

			var cfg = MainApplication.ConfigAscan;

			_strobeWidget.SelectedKey = ((int) cfg.StrobeSelection).ToString();
			_algorithmWidget.SelectedKey = ((int) cfg.AmplitudeAlgorithm).ToString();
			_representationWidget.SelectedKey = ((int) cfg.Representation).ToString();
			_softwareGainWidget.Value = cfg.SoftwareGain;
			// Shows "-" when the value truncates to 1 (both 1 and 1.5 give "-"); any other value
			// is shown as a number with the widget's decimals.
			_averageCountWidget.CustomFormatter = (val, decimals) => (int)val != 1 ? MathHelper.FormatNumber(val, decimals) : "-";
			_averageCountWidget.Value = cfg.AverageCount;
			_arableViewWidget.Checked = cfg.ArableView;
			_tgcEnableWidget.Checked = cfg.TGCEnable;
			_viewGateWidget.Value = cfg.ViewGate;
			// Turns a 1-based linear element index into "column.row". There are 16 columns for a
			// Horizontal connection and 8 for other types. The type is read each time a value is
			// formatted. Example, Horizontal, value 20: v=19, row=1, col=3, giving "4.2". With 8
			// columns the same value gives row=2, col=3, so "4.3".
			_trSingleWidget.CustomFormatter = _rcWidget.CustomFormatter = (val, decimals) =>
			{
				var cols = MainApplication.ConfigConnection.Type == ConfigConnectionType.Horizontal ? 16 : 8;
				var v = (int) val - 1;
				var row = v / cols;
				var col = v - row * cols;

				return col + 1 + "." + (row + 1);
			};

			// Keypads and maximums are set here, then the transmitter and receiver values are
			// written from ConfigAscan. The OnAscan…Changed calls this makes also subscribe those
			// three handlers.
			OnConnectionConfigChanged(MainApplication.ConfigConnection);
			EnsureTrRcWidgets();
			OnMeasureUnitChanged(AppSettings.Unit);
			OnDeveloperModeChanged(AppSettings.IsDeveloperEnabled);
			AddWidgetsEventListener();

			_strobeWidget.SelectedChanged += StrobeWidgetOnSelectedChanged;
			_algorithmWidget.SelectedChanged += AlgorithmWidgetOnSelectedChanged;
			_representationWidget.SelectedChanged += RepresentationWidgetOnSelectedChanged;
			_softwareGainWidget.ValueChanged += SoftwareGainWidgetOnValueChanged;
			_averageCountWidget.ValueChanged += AverageCountWidgetOnValueChanged;
			_arableViewWidget.CheckedChanged += ArableViewSwitchOnCheckedChanged;
			_tgcEnableWidget.CheckedChanged += TGCEnableSwitchOnCheckedChanged;
			_viewGateWidget.ValueChanged += ViewGateWidgetOnValueChanged;
			// Each of these handlers is already subscribed by the call above, so it is removed
			// before being added again. This keeps exactly one subscription, and a single user
			// edit triggers one ConfigManager call.
			_trQuadroWidget.ValueChanged -= TransmitterQuadroWidgetOnValueChanged;
			_trQuadroWidget.ValueChanged += TransmitterQuadroWidgetOnValueChanged;
			_trSingleWidget.ValueChanged -= TransmitterSingleWidgetOnValueChanged;
			_trSingleWidget.ValueChanged += TransmitterSingleWidgetOnValueChanged;
			_rcWidget.ValueChanged -= ReceiverWidgetOnValueChanged;
			_rcWidget.ValueChanged += ReceiverWidgetOnValueChanged;
		}

		/// <summary>
		/// The shared handlers are detached while the new config's values are written, so reloading
		/// does not report those values back to ConfigManager as user edits. The three methods
		/// below follow the same pattern, each loading a different config.
		/// </summary>
		public override void OnModeChanged(ModeOption mode)
		{
			RemoveWidgetsEventListener();
			ApplyConfig(MainApplication.CurrentConfig);
			AddWidgetsEventListener();
		}

		public override void OnBscanChanged()
		{
			RemoveWidgetsEventListener();
			ApplyConfig(MainApplication.CurrentBscan.Config);
			AddWidgetsEventListener();
		}

		public override void OnCrackChanged()
		{
			RemoveWidgetsEventListener();
			ApplyConfig(MainApplication.CurrentCrack.Config);
			AddWidgetsEventListener();
		}

		public override void OnMapChanged()
		{
			RemoveWidgetsEventListener();
			ApplyConfig(MainApplication.CurrentMap.Config);
			AddWidgetsEventListener();
		}

		/// <summary>
		/// The argument is not used. EnsureTrRcWidgets reads the mode from
		/// MainApplication.CurrentConfig itself.
		/// </summary>
		public void OnMeasurementModeChanged(ConfigMeasurementMode value)
		{
			EnsureTrRcWidgets();
		}

		/// <summary>
		/// The view gate widget is shown only in developer mode. When hidden it is Gone, so it
		/// takes up no layout space.
		/// </summary>
		public void OnDeveloperModeChanged(bool enabled)
		{
			_viewGateWidget.Visibility = enabled ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Single allows 32 single-transmitter or receiver elements and 8 quadro ones. Horizontal
		/// allows 64 and 16. Vertical clears the custom keypads and limits all three to 1. Any
		/// other type keeps the previous settings. The stored values are then written again because
		/// their limits and formatting depend on the type.
		/// </summary>
		public void OnConnectionConfigChanged(ConnectionConfig config)
		{
			switch (config.Type)
			{
				case ConfigConnectionType.Single:
					_rcWidget.CustomPadName = _trSingleWidget.CustomPadName = "Jalbetor.UI.Controls.SingleSensorKeyboard";
					_trQuadroWidget.CustomPadName = "Jalbetor.UI.Controls.QuadroSensorKeyboard";
					_rcWidget.Max = _trSingleWidget.Max = 32;
					_trQuadroWidget.Max = 8;
					break;
				case ConfigConnectionType.Horizontal:
					_rcWidget.CustomPadName = _trSingleWidget.CustomPadName = "Jalbetor.UI.Controls.SingleHorizontalSensorKeyboard";
					_trQuadroWidget.CustomPadName = "Jalbetor.UI.Controls.QuadroHorizontalSensorKeyboard";
					_rcWidget.Max = _trSingleWidget.Max = 64;
					_trQuadroWidget.Max = 16;
					break;
				case ConfigConnectionType.Vertical:
					_rcWidget.CustomPadName = _trSingleWidget.CustomPadName = _trQuadroWidget.CustomPadName = null;
					_rcWidget.Max = _trSingleWidget.Max = _trQuadroWidget.Max = 1;
					break;
			}

			var cfg = MainApplication.ConfigAscan;

			OnAscanReceiverChanged(cfg.Receiver);
			OnAscanQuadroTransmitterChanged(cfg.QuadroTransmitter);
			OnAscanSingleTransmitterChanged(cfg.SingleTransmitter);
		}

		/// <summary>
		/// Detach, write, reattach: this shows a value that ConfigManager already knows about
		/// without the handler passing it back. The setters below use the same sequence.
		/// </summary>
		public void OnHardwareGainChanged(int value)
		{
			_analogGainWidget.ValueChanged -= AnalogGainWidgetOnValueChanged;

			_analogGainWidget.Value = value;

			_analogGainWidget.ValueChanged += AnalogGainWidgetOnValueChanged;
		}

		public void OnTGCChanged(float value)
		{
			_tgcWidget.ValueChanged -= TGCWidgetOnValueChanged;

			_tgcWidget.Value = value;

			_tgcWidget.ValueChanged += TGCWidgetOnValueChanged;
		}

		public void OnTGCDelayChanged(int value)
		{
			_tgcDelayWidget.ValueChanged -= TGCDelayWidgetOnValueChanged;

			_tgcDelayWidget.Value = value;

			_tgcDelayWidget.ValueChanged += TGCDelayWidgetOnValueChanged;
		}

		public void OnPeriodsNumberChanged(float value)
		{
			_periodsNumberWidget.ValueChanged -= PeriodsNumberWidgetOnValueChanged;

			_periodsNumberWidget.Value = value;

			_periodsNumberWidget.ValueChanged += PeriodsNumberWidgetOnValueChanged;
		}

		public void OnAscanQuadroTransmitterChanged(int value)
		{
			_trQuadroWidget.ValueChanged -= TransmitterQuadroWidgetOnValueChanged;

			_trQuadroWidget.Value = value;

			_trQuadroWidget.ValueChanged += TransmitterQuadroWidgetOnValueChanged;
		}

		public void OnAscanSingleTransmitterChanged(int value)
		{
			_trSingleWidget.ValueChanged -= TransmitterSingleWidgetOnValueChanged;

			_trSingleWidget.Value = value;

			_trSingleWidget.ValueChanged += TransmitterSingleWidgetOnValueChanged;
		}

		public void OnAscanReceiverChanged(int value)
		{
			_rcWidget.ValueChanged -= ReceiverWidgetOnValueChanged;

			_rcWidget.Value = value;

			_rcWidget.ValueChanged += ReceiverWidgetOnValueChanged;
		}

		public void OnStrobeChanged(ConfigAscanStrobe value)
		{
			_strobeWidget.SelectedChanged -= StrobeWidgetOnSelectedChanged;

			// The key is the enum's integer value as a string, matching how InitParams fills this
			// selector.
			_strobeWidget.SelectedKey = ((int)value).ToString();

			_strobeWidget.SelectedChanged += StrobeWidgetOnSelectedChanged;
		}

		/// <summary>
		/// Writes the five shared values and enables each widget according to
		/// ConfigManager.IsEnabledConfig, keyed by the setting's name. It does not touch
		/// subscriptions, so callers detach handlers first.
		/// </summary>
		protected void ApplyConfig(BscanConfig config)
		{
			_analogGainWidget.Value = config.AnalogGain;
			_tgcWidget.Value = config.TGC;
			_tgcDelayWidget.Value = config.TGCDelay;
			_periodsNumberWidget.Value = config.TractPeriods;
			_measurementModeWidget.SelectedKey = ((int)config.MeasurementMode).ToString();

			_analogGainWidget.Enabled = ConfigManager.IsEnabledConfig("AnalogGain", null);
			_tgcWidget.Enabled = ConfigManager.IsEnabledConfig("TGC", null);
			_tgcDelayWidget.Enabled = ConfigManager.IsEnabledConfig("TGCDelay", null);
			_periodsNumberWidget.Enabled = ConfigManager.IsEnabledConfig("TractPeriods", null);
			_measurementModeWidget.Enabled = ConfigManager.IsEnabledConfig("MeasurementMode", null);
		}

		/// <summary>
		/// Does nothing if the handlers are already attached, so a repeated call cannot cause one
		/// edit to fire ConfigManager twice.
		/// </summary>
		private void AddWidgetsEventListener()
		{
			if (_listenersAttached)
				return;

			_analogGainWidget.ValueChanged += AnalogGainWidgetOnValueChanged;
			_tgcWidget.ValueChanged += TGCWidgetOnValueChanged;
			_tgcDelayWidget.ValueChanged += TGCDelayWidgetOnValueChanged;
			_periodsNumberWidget.ValueChanged += PeriodsNumberWidgetOnValueChanged;
			_measurementModeWidget.SelectedChanged += MeasurementModeWidgetOnSelectedChanged;

			_listenersAttached = true;
		}

		/// <summary>
		/// Does nothing if the handlers are already detached, which keeps it balanced with
		/// AddWidgetsEventListener.
		/// </summary>
		private void RemoveWidgetsEventListener()
		{
			if (!_listenersAttached)
				return;

			_analogGainWidget.ValueChanged -= AnalogGainWidgetOnValueChanged;
			_tgcWidget.ValueChanged -= TGCWidgetOnValueChanged;
			_tgcDelayWidget.ValueChanged -= TGCDelayWidgetOnValueChanged;
			_periodsNumberWidget.ValueChanged -= PeriodsNumberWidgetOnValueChanged;
			_measurementModeWidget.SelectedChanged -= MeasurementModeWidgetOnSelectedChanged;

			_listenersAttached = false;
		}

		/// <summary>
		/// Matrix shows the single-transmitter widget and Array shows the quadro one. Any other
		/// mode leaves both visibilities as they were.
		/// </summary>
		private void EnsureTrRcWidgets()
		{
			switch (MainApplication.CurrentConfig.MeasurementMode)
			{
				case ConfigMeasurementMode.Matrix:
					_trQuadroWidget.Visibility = ViewStates.Gone;
					_trSingleWidget.Visibility = ViewStates.Visible;
					break;
				case ConfigMeasurementMode.Array:
					_trQuadroWidget.Visibility = ViewStates.Visible;
					_trSingleWidget.Visibility = ViewStates.Gone;
					break;
			}
		}

		/// <summary>
		/// Selector keys are enum integers written with ToString, so int.Parse turns them back into
		/// the enum. A non-numeric key would throw.
		/// </summary>
		private void StrobeWidgetOnSelectedChanged(string key)
		{
			Activity.ConfigManager.OnAscanStrobeChanged((ConfigAscanStrobe)int.Parse(key));
		}

		private void AlgorithmWidgetOnSelectedChanged(string key)
		{
			Activity.ConfigManager.OnAscanAlgorithmChanged((ConfigAscanAlgorithm)int.Parse(key));
		}

		private void RepresentationWidgetOnSelectedChanged(string key)
		{
			Activity.ConfigManager.OnAscanRepresentationChanged((ConfigAscanRepresentation)int.Parse(key));
		}

		/// <summary>
		/// The double-to-int cast truncates toward zero, so 12.7 is sent as 12. The other int-typed
		/// handlers below behave the same way.
		/// </summary>
		private void AnalogGainWidgetOnValueChanged(double val)
		{
			Activity.ConfigManager.OnHardwareGainChanged((int)val);
		}

		private void TGCWidgetOnValueChanged(double val)
		{
			// Unlike gain, TGC is sent as a float, so any fractional part is kept.
			Activity.ConfigManager.OnTGCChanged((float)val);
		}

		private void TGCDelayWidgetOnValueChanged(double val)
		{
			Activity.ConfigManager.OnTGCDelayChanged((int)val);
		}

		private void PeriodsNumberWidgetOnValueChanged(double val)
		{
			Activity.ConfigManager.OnPeriodsNumberChanged((float)val);
		}

		private void SoftwareGainWidgetOnValueChanged(double val)
		{
			Activity.ConfigManager.OnAscanSoftwareGainChanged((int)val);
		}

		private void AverageCountWidgetOnValueChanged(double val)
		{
			Activity.ConfigManager.OnAscanAverageCountChanged((int)val);
		}

		private void MeasurementModeWidgetOnSelectedChanged(string key)
		{
			// Sends the new mode to ConfigManager. Widget visibility changes only when
			// OnMeasurementModeChanged is called back.
			Activity.ConfigManager.OnMeasurementModeChanged((ConfigMeasurementMode) int.Parse(key));
		}

		private void ArableViewSwitchOnCheckedChanged(bool val)
		{
			Activity.ConfigManager.OnAscanArableViewChanged(val);
		}

		private void TGCEnableSwitchOnCheckedChanged(bool val)
		{
			Activity.ConfigManager.OnAscanTGCEnableChanged(val);
		}

		private void ViewGateWidgetOnValueChanged(double val)
		{
			Activity.ConfigManager.OnAscanViewGateChanged((int)val);
		}

		/// <summary>
		/// The value is the 1-based element index that the custom formatter displays as column.row.
		/// </summary>
		private void TransmitterQuadroWidgetOnValueChanged(double val)
		{
			Activity.ConfigManager.OnAscanQuadroTransmitterChanged((int)val);
		}

		private void TransmitterSingleWidgetOnValueChanged(double val)
		{
			Activity.ConfigManager.OnAscanSingleTransmitterChanged((int)val);
		}

		private void ReceiverWidgetOnValueChanged(double val)
		{
			Activity.ConfigManager.OnAscanReceiverChanged((int)val);
		}
	}
}
