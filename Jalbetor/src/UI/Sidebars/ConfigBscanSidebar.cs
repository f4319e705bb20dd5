/*
 * Inflates a sidebar of B-scan and map settings, loads a config's values into its widgets, and
 * forwards user edits to Activity.ConfigManager. Every refresh from outside follows the same
 * order: detach all widget listeners, write the values, then reattach them. This keeps a widget
 * that raises its change event on a programmatic set from sending the value back as an edit. The
 * single-value On...Changed methods do the same for just one widget's handler. Map widgets are
 * shown only in Map mode. Lengths and velocity are converted to the current measure unit for
 * display and converted back on edit.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Jalbetor.Classes;
using Jalbetor.Ogl.Compute;
using Jalbetor.UI.Controls;


namespace Jalbetor.UI.Sidebars
{
	public class ConfigBscanSidebar : ASidebar
	{
        private NumericUpDown _analogGainWidget;
        private NumericUpDown _colorGainWidget;
        private NumericUpDown _tgcWidget;
        private NumericUpDown _tgcDelayWidget;
        private NumericUpDown _periodsNumberWidget;
        private NumericUpDown _filterFrequencyWidget;
        private NumericUpDown _filterBandwidthWidget;
        private Switcher _surfaceCompensationWidget;
        private Switcher _usingVelocityWidget;
        private NumericUpDown _velocityParameterWidget;
        private CollectionSelect _filter2DWidget;
        private CollectionSelect _measurementModeWidget;
        private NumericUpDown _mapStepXWidget;
        private NumericUpDown _mapStepYWidget;
        private CollectionSelect _mapDirWidget;
        private CollectionSelect _mapGridWidget;
        private NumericUpDown _mapSizeXWidget;
        private NumericUpDown _mapSizeYWidget;
        /// <summary>
        /// True while every handler in AddWidgetsEventListener is subscribed; it lets Add and
        /// Remove run repeatedly without subscribing any handler twice.
        /// </summary>
        private bool _listenersAttached;

        /// <summary>
        /// InitLayout must run first, because InitParams and everything after it dereference the
        /// widget fields that DoLayout fills.
        /// </summary>
        public ConfigBscanSidebar(Context context) : base(context)
        {
            InitLayout();
            InitParams();
        }

        #region Init layout

        private void InitLayout()
        {
            // Passing this as the root attaches the inflated children to this RelativeLayout,
            // which is what lets the FindViewById calls below find them.
            Inflate(Context,Resource.Layout.sidebar_config_bscan, this);
            DoLayout();
        }

        /// <summary>
        /// FindViewById returns null for an id that is absent from the layout, and the later member
        /// accesses on that field would then throw NullReferenceException.
        /// </summary>
        private void DoLayout()
        {
            _analogGainWidget = FindViewById<NumericUpDown>(Resource.Id.configAnalogGain);
            _colorGainWidget = FindViewById<NumericUpDown>(Resource.Id.configColorGain);
            _usingVelocityWidget = FindViewById<Switcher>(Resource.Id.configUsingVelocity);
            _velocityParameterWidget = FindViewById<NumericUpDown>(Resource.Id.configVelocity);
            _tgcWidget = FindViewById<NumericUpDown>(Resource.Id.configTGC);
            _tgcDelayWidget = FindViewById<NumericUpDown>(Resource.Id.configTGCDelay);
            _filterFrequencyWidget = FindViewById<NumericUpDown>(Resource.Id.configFilterFrequency);
            _filterBandwidthWidget = FindViewById<NumericUpDown>(Resource.Id.configFilterBandwidth);
            _periodsNumberWidget = FindViewById<NumericUpDown>(Resource.Id.configPeriodsNumber);
            _surfaceCompensationWidget = FindViewById<Switcher>(Resource.Id.configSurfaceCompensation);
            _filter2DWidget = FindViewById<CollectionSelect>(Resource.Id.configFilter2D);
            _measurementModeWidget = FindViewById<CollectionSelect>(Resource.Id.configMeasurementMode);

            _mapStepXWidget = FindViewById<NumericUpDown>(Resource.Id.mapStepX);
            _mapStepYWidget = FindViewById<NumericUpDown>(Resource.Id.mapStepY);
            _mapDirWidget = FindViewById<CollectionSelect>(Resource.Id.mapDirection);
            _mapGridWidget = FindViewById<CollectionSelect>(Resource.Id.mapGrid);
            _mapSizeXWidget = FindViewById<NumericUpDown>(Resource.Id.mapSizeX);
            _mapSizeYWidget = FindViewById<NumericUpDown>(Resource.Id.mapSizeY);
        }

        private void InitParams()
        {
            // The value is truncated to int before the test, so any size between -1 and 1 shows
            // the no-limit text. For example, 0 or 0.4 shows the sizeNoLimit string, while 12 is
            // formatted as a number with the widget's decimals.
            _mapSizeXWidget.CustomFormatter = _mapSizeYWidget.CustomFormatter = (val, decimals) => (int) val != 0
                ? CoreLibrary.Utils.MathHelper.FormatNumber(val, decimals)
                : Context.GetText(Resource.String.sizeNoLimit);

            ApplyConfig(MainApplication.CurrentConfig);
            EnsureModeDependentWidgets();
            // _listenersAttached is still false here, so OnMeasureUnitChanged leaves the listeners
            // detached and the next line attaches them exactly once.
            OnMeasureUnitChanged(CoreLibrary.AppSettings.Unit);
            AddWidgetsEventListener();
        }
        #endregion

        #region ASidebar impl

        /// <summary>
        /// The mode argument is not read; EnsureModeDependentWidgets takes the mode from
        /// Utils.AppSettings.Mode.
        /// </summary>
        public override void OnModeChanged(ModeOption mode)
        {
            RemoveWidgetsEventListener();
            ApplyConfig(MainApplication.CurrentConfig);
            // This runs after ApplyConfig so that in Crack mode the forced Matrix key replaces
            // whatever measurement mode the config held.
            EnsureModeDependentWidgets();
            AddWidgetsEventListener();
        }

        /// <summary>
        /// Only the fields ApplyConfig reads from its argument come from the B-scan's config.
        /// Velocity and map steps still come from CurrentConfig and CurrentMap through
        /// SetUnitDependentWidgets.
        /// </summary>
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
        /// wasAttached restores the listeners only if they were attached on entry. During
        /// InitParams they stay detached, so initialisation does not subscribe them early.
        /// </summary>
        public override void OnMeasureUnitChanged(CoreLibrary.MeasureUnit unit)
        {
            var wasAttached = _listenersAttached;
            RemoveWidgetsEventListener();
            var strSmall = Context.GetText(Resource.String.unit_mms);
            var strBig = Context.GetText(Resource.String.unit_mms_enlarged);
            if (unit == CoreLibrary.MeasureUnit.Inch)
            {
                strSmall = Context.GetText(Resource.String.unit_inch);
                strBig = Context.GetText(Resource.String.unit_inch_enlarged);
            }

            // The velocity title takes the enlarged unit string, while the two step titles take
            // the small one.
            _velocityParameterWidget.Title = string.Format(Context.GetText(Resource.String.config_velocity), strBig);
            _mapStepXWidget.Title = string.Format(Context.GetText(Resource.String.prompt_stepX), strSmall);
            _mapStepYWidget.Title = string.Format(Context.GetText(Resource.String.prompt_stepY), strSmall);

            _velocityParameterWidget.Min = Utils.MathHelper.ToMeasureVelocityValue(1000, unit);
            _velocityParameterWidget.Max = Utils.MathHelper.ToMeasureVelocityValue(9999, unit);

            // In inches the steps move by 0.2 with one decimal; in other units they move by 5 with
            // none. The step range is 5 to 500 run through ToMeasureValue and rounded to those
            // decimals.
            var decs = unit == CoreLibrary.MeasureUnit.Inch ? 1 : 0;
            _mapStepXWidget.Step = _mapStepYWidget.Step = unit == CoreLibrary.MeasureUnit.Inch ? 0.2 : 5;
            _mapStepXWidget.Decimals = _mapStepYWidget.Decimals = decs;
            _mapStepXWidget.Min = _mapStepYWidget.Min = Math.Round(CoreLibrary.Utils.MathHelper.ToMeasureValue(5, unit), decs);
            _mapStepXWidget.Max = _mapStepYWidget.Max = Math.Round(CoreLibrary.Utils.MathHelper.ToMeasureValue(500, unit), decs);

            // Values are written after the new decimals and limits are set, so converted values
            // land in the new ranges at the new precision.
            SetUnitDependentWidgets(unit);
            if (wasAttached)
                AddWidgetsEventListener();
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// The argument is not read. The widget state comes from MainApplication.CurrentConfig, so
        /// it reflects the new mode only once that config holds it.
        /// </summary>
        public void OnMeasurementModeChanged(ConfigMeasurementMode mode)
        {
            EnsureMeasurementModeDependentWidgets();
        }

        /// <summary>
        /// Only this widget's handler is removed while the value is written, so a gain pushed in
        /// from outside is not passed straight back to ConfigManager. The next four methods follow
        /// the same pattern for their widgets.
        /// </summary>
        public void OnSoftwareGainChanged(int value)
        {
            _colorGainWidget.ValueChanged -= ColorGainWidgetOnValueChanged;
            _colorGainWidget.Value = (double) value;
            _colorGainWidget.ValueChanged += ColorGainWidgetOnValueChanged;
        }

        public void OnHardwareGainChanged(int value)
        {
            _analogGainWidget.ValueChanged -= AnalogGainWidgetOnValueChanged;
            _analogGainWidget.Value = (double) value;
            _analogGainWidget.ValueChanged += AnalogGainWidgetOnValueChanged;
        }

        public void OnTGCChanged(float value)
        {
            _tgcWidget.ValueChanged -= TGCWidgetOnValueChanged;
            _tgcWidget.Value = (double) value;
            _tgcWidget.ValueChanged += TGCWidgetOnValueChanged;
        }

        public void OnTGCDelayChanged(int value)
        {
            _tgcDelayWidget.ValueChanged -= TGCDelayWidgetOnValueChanged;
            _tgcDelayWidget.Value = (double) value;
            _tgcDelayWidget.ValueChanged += TGCDelayWidgetOnValueChanged;
        }


        public void OnPeriodsNumberChanged(float value)
        {
            _periodsNumberWidget.ValueChanged -= PeriodsNumberWidgetOnValueChanged;
            _periodsNumberWidget.Value = (double) value;
            _periodsNumberWidget.ValueChanged += PeriodsNumberWidgetOnValueChanged;
        }

        /// <summary>
        /// The typed material speed can be edited only when its config entry is enabled and the
        /// switch for measured values is off.
        /// </summary>
        public void OnUsingVelocityChanged(bool value)
        {
            _velocityParameterWidget.Enabled = ConfigManager.IsEnabledConfig("MaterialSpeed") && !value;
        }

        /// <summary>
        /// Refreshes only the direction selector from CurrentMap.Config after a grid change. The
        /// grid argument is not read and the grid selector is left as it is.
        /// </summary>
        public void OnGridChanged(ConfigMapGrid grid)
        {
            MapConfig config = MainApplication.CurrentMap.Config;
            _mapDirWidget.SelectedChanged -= MapDirectionWidgetOnValueChanged;
            _mapDirWidget.SelectedKey = ((int) config.ShotDirection).ToString();
            _mapDirWidget.SelectedChanged += MapDirectionWidgetOnValueChanged;
        }
        #endregion

        #region Sync UI values

        /// <summary>
        /// This method does not touch listeners, so callers detach them first. Selector keys are an
        /// enum's integer value as a string (an enum value of 2 becomes "2"), which the selector
        /// handlers parse back with int.Parse.
        /// </summary>
        protected void ApplyConfig(BscanConfig config)
        {
            _analogGainWidget.Value = config.AnalogGain;
            _colorGainWidget.Value = config.ColorGain;
            _usingVelocityWidget.Checked = config.UseMeasuredValues;
            _tgcWidget.Value = config.TGC;
            _tgcDelayWidget.Value = config.TGCDelay;
            _filterFrequencyWidget.Value = config.FilterFrequency;
            _filterBandwidthWidget.Value = config.FilterBandwidth;
            _periodsNumberWidget.Value = config.TractPeriods;
            _surfaceCompensationWidget.Checked = config.UseSWCompensation;
            _filter2DWidget.SelectedKey = ((int) config.Smoothing).ToString();
            _measurementModeWidget.SelectedKey = ((int) config.MeasurementMode).ToString();

            SetUnitDependentWidgets(CoreLibrary.AppSettings.Unit);
            // Outside Map mode the map widgets keep their previous values; they are hidden by
            // EnsureModeDependentWidgets.
            if (Utils.AppSettings.Mode == ModeOption.Map)
            {
                var mapConfig = MainApplication.CurrentMap.Config;
                _mapDirWidget.SelectedKey = ((int) mapConfig.ShotDirection).ToString();
                _mapGridWidget.SelectedKey = ((int) mapConfig.GridType).ToString();

                // Both size limits are fixed at 99; a size of 0 is shown as no limit by the
                // formatter set in InitParams.
                _mapSizeXWidget.Max = 99;
                _mapSizeYWidget.Max = 99;
                _mapSizeXWidget.Value = mapConfig.SizeX;
                _mapSizeYWidget.Value = mapConfig.SizeY;
            }

            _analogGainWidget.Enabled = ConfigManager.IsEnabledConfig("AnalogGain");
            _tgcWidget.Enabled = ConfigManager.IsEnabledConfig("TGC");
            _tgcDelayWidget.Enabled = ConfigManager.IsEnabledConfig("TGCDelay");
            _colorGainWidget.Enabled = ConfigManager.IsEnabledConfig("ColorGain");
            _periodsNumberWidget.Enabled = ConfigManager.IsEnabledConfig("TractPeriods");
            _filterFrequencyWidget.Enabled = ConfigManager.IsEnabledConfig("FilterFrequency");
            _filterBandwidthWidget.Enabled = ConfigManager.IsEnabledConfig("FilterBandwidth");
            _surfaceCompensationWidget.Enabled = ConfigManager.IsEnabledConfig("UseSWCompensation");
            _measurementModeWidget.Enabled = ConfigManager.IsEnabledConfig("MeasurementMode");
            _usingVelocityWidget.Enabled = ConfigManager.IsEnabledConfig("UseMeasuredValues");

            // These derived enable states are set after the plain IsEnabledConfig checks so that
            // they override them: 2D smoothing also depends on the measurement mode, and velocity
            // also depends on the measured-values switch.
            EnsureMeasurementModeDependentWidgets();
            OnUsingVelocityChanged(config.UseMeasuredValues);

            if (Utils.AppSettings.Mode == ModeOption.Map)
            {
                // Map property names are checked against MapConfig rather than the default config
                // type.
                Type configType = typeof(MapConfig);
                _mapStepXWidget.Enabled = ConfigManager.IsEnabledConfig("StepX", configType);
                _mapStepYWidget.Enabled = ConfigManager.IsEnabledConfig("StepY", configType);
                _mapDirWidget.Enabled = ConfigManager.IsEnabledConfig("ShotDirection", configType);
                _mapGridWidget.Enabled = ConfigManager.IsEnabledConfig("GridType", configType);
                _mapSizeXWidget.Enabled = ConfigManager.IsEnabledConfig("SizeX", configType);
                _mapSizeYWidget.Enabled = ConfigManager.IsEnabledConfig("SizeY", configType);
            }
        }

        /// <summary>
        /// Every subscription here must have a matching unsubscription in
        /// RemoveWidgetsEventListener. A widget added to only one of the two would keep its handler
        /// through refreshes, or have it doubled.
        /// </summary>
        private void AddWidgetsEventListener()
        {
            if (_listenersAttached)
                return;
            _usingVelocityWidget.CheckedChanged += UsingVelocityWidgetOnCheckedChanged;
            _velocityParameterWidget.ValueChanged += VelocityParameterWidgetOnValueChanged;
            _analogGainWidget.ValueChanged += AnalogGainWidgetOnValueChanged;
            _colorGainWidget.ValueChanged += ColorGainWidgetOnValueChanged;
            _tgcWidget.ValueChanged += TGCWidgetOnValueChanged;
            _tgcDelayWidget.ValueChanged += TGCDelayWidgetOnValueChanged;
            _periodsNumberWidget.ValueChanged += PeriodsNumberWidgetOnValueChanged;
            _filterFrequencyWidget.ValueChanged += FilterFrequencyWidgetOnValueChanged;
            _filterBandwidthWidget.ValueChanged += FilterBandwidthWidgetOnValueChanged;
            _surfaceCompensationWidget.CheckedChanged += SurfaceCompensationSwitchOnCheckedChanged;
            _filter2DWidget.SelectedChanged += Filter2DWidgetOnSelectedChanged;
            _measurementModeWidget.SelectedChanged += MeasurementModeWidgetOnSelectedChanged;

            _mapStepXWidget.ValueChanged += MapStepXWidgetOnValueChanged;
            _mapStepYWidget.ValueChanged += MapStepYWidgetOnValueChanged;
            _mapDirWidget.SelectedChanged += MapDirectionWidgetOnValueChanged;
            _mapGridWidget.SelectedChanged += MapGridWidgetOnValueChanged;
            _mapSizeXWidget.ValueChanged += MapSizeXWidgetOnValueChanged;
            _mapSizeYWidget.ValueChanged += MapSizeYWidgetOnValueChanged;
            _listenersAttached = true;
        }

        private void RemoveWidgetsEventListener()
        {
            // Returning early when nothing is attached keeps the flag in step with the real
            // subscriptions.
            if (!_listenersAttached) return;
            _usingVelocityWidget.CheckedChanged -= UsingVelocityWidgetOnCheckedChanged;
            _velocityParameterWidget.ValueChanged -= VelocityParameterWidgetOnValueChanged;
            _analogGainWidget.ValueChanged -= AnalogGainWidgetOnValueChanged;
            _colorGainWidget.ValueChanged -= ColorGainWidgetOnValueChanged;
            _tgcWidget.ValueChanged -= TGCWidgetOnValueChanged;
            _tgcDelayWidget.ValueChanged -= TGCDelayWidgetOnValueChanged;
            _periodsNumberWidget.ValueChanged -= PeriodsNumberWidgetOnValueChanged;
            _filterFrequencyWidget.ValueChanged -= FilterFrequencyWidgetOnValueChanged;
            _filterBandwidthWidget.ValueChanged -= FilterBandwidthWidgetOnValueChanged;
            _surfaceCompensationWidget.CheckedChanged -= SurfaceCompensationSwitchOnCheckedChanged;
            _filter2DWidget.SelectedChanged -= Filter2DWidgetOnSelectedChanged;
            _measurementModeWidget.SelectedChanged -= MeasurementModeWidgetOnSelectedChanged;

            _mapStepXWidget.ValueChanged -= MapStepXWidgetOnValueChanged;
            _mapStepYWidget.ValueChanged -= MapStepYWidgetOnValueChanged;
            _mapDirWidget.SelectedChanged -= MapDirectionWidgetOnValueChanged;
            _mapGridWidget.SelectedChanged -= MapGridWidgetOnValueChanged;
            _mapSizeXWidget.ValueChanged -= MapSizeXWidgetOnValueChanged;
            _mapSizeYWidget.ValueChanged -= MapSizeYWidgetOnValueChanged;

            _listenersAttached = false;
        }

        /// <summary>
        /// 2D smoothing can be selected only in Array measurement mode, and only while its config
        /// entry is enabled; the mode is read from MainApplication.CurrentConfig.
        /// </summary>
        private void EnsureMeasurementModeDependentWidgets()
        {
            var mode = MainApplication.CurrentConfig.MeasurementMode;
            _filter2DWidget.Enabled = ConfigManager.IsEnabledConfig("Smoothing")
                                      && mode == ConfigMeasurementMode.Array;
        }

        /// <summary>
        /// Gone, unlike Invisible, also removes the widgets from the layout, so hidden map rows
        /// take up no space in the sidebar.
        /// </summary>
        private void EnsureModeDependentWidgets()
        {
            var curMode = Utils.AppSettings.Mode;
            if (curMode == ModeOption.Map)
            {
                _mapStepYWidget.Visibility = _mapStepXWidget.Visibility = 
                _mapDirWidget.Visibility = _mapGridWidget.Visibility = 
                _mapSizeXWidget.Visibility = _mapSizeYWidget.Visibility = ViewStates.Visible;
                _surfaceCompensationWidget.Visibility = ViewStates.Visible;
            }
            else
            {
                _mapStepYWidget.Visibility = _mapStepXWidget.Visibility = 
                _mapDirWidget.Visibility= _mapGridWidget.Visibility = 
                _mapSizeXWidget.Visibility = _mapSizeYWidget.Visibility = ViewStates.Gone;
                if (curMode == ModeOption.Crack)
                {
                    // Crack mode forces Matrix measurement and locks the selector. Callers run
                    // this with the listeners detached, so the forced key is not sent as an edit.
                    _measurementModeWidget.SelectedKey = ((int) ConfigMeasurementMode.Matrix).ToString();
                    _measurementModeWidget.Enabled = false;
                    _surfaceCompensationWidget.Visibility = ViewStates.Gone;
                }
                else
                {
                    // Outside Crack mode the selector is enabled here without the MeasurementMode
                    // check that ApplyConfig makes.
                    _measurementModeWidget.Enabled = true;
                    _surfaceCompensationWidget.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Always reads MainApplication.CurrentConfig and CurrentMap, whichever config the caller
        /// applied. Steps are rounded to one decimal in inches and to whole numbers otherwise; for
        /// example, a converted step of 0.47 shows as 0.5 in inches, and 12.6 shows as 13 in other
        /// units.
        /// </summary>
        private void SetUnitDependentWidgets(CoreLibrary.MeasureUnit unit)
        {
            BscanConfig config = MainApplication.CurrentConfig;
            _velocityParameterWidget.Value = Utils.MathHelper.ToMeasureVelocityValue(config.MaterialSpeed, unit);

            MapConfig mapConfig = MainApplication.CurrentMap.Config;
            int decimals = unit == CoreLibrary.MeasureUnit.Inch ? 1 : 0;
            _mapStepXWidget.Value = Math.Round(
                CoreLibrary.Utils.MathHelper.ToMeasureValue(mapConfig.StepX, unit), decimals);
            _mapStepYWidget.Value = Math.Round(
                CoreLibrary.Utils.MathHelper.ToMeasureValue(mapConfig.StepY, unit), decimals);
        }
        #endregion

        #region Android listeners

        /// <summary>
        /// The int cast truncates toward zero, so a widget value of 12.9 is sent as 12. The other
        /// int-cast handlers below work the same way.
        /// </summary>
        private void ColorGainWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnSoftwareGainChanged((int) val);
        }

        private void AnalogGainWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnHardwareGainChanged((int) val);
        }

        private void TGCWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnTGCChanged((float) val);
        }

        private void TGCDelayWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnTGCDelayChanged((int) val);
        }

        private void PeriodsNumberWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnPeriodsNumberChanged((float) val);
        }

        private void FilterFrequencyWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnFilterFrequencyChanged((int) val);
        }

        private void FilterBandwidthWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnFilterBandwidthChanged((int) val);
        }

        private void SurfaceCompensationSwitchOnCheckedChanged(bool val)
        {
            Activity.ConfigManager.OnSurfaceCompensationChanged(val);
        }

        private void Filter2DWidgetOnSelectedChanged(string key)
        {
            // int.Parse throws FormatException if a key is not a plain integer. The cast itself
            // accepts any integer, even one with no named ConfigFilter2D member.
            Activity.ConfigManager.OnFilter2DChanged((ConfigFilter2D) int.Parse(key));
        }

        private void UsingVelocityWidgetOnCheckedChanged(bool val)
        {
            Activity.ConfigManager.OnUsingVelocityChanged(val);
        }

        private void VelocityParameterWidgetOnValueChanged(double val)
        {
            // The displayed velocity is converted back from the current unit before being
            // truncated to int, which is the inverse of the conversion in SetUnitDependentWidgets.
            Activity.ConfigManager.OnVelocityValueChanged(
                (int) Utils.MathHelper.ToMeasureVelocityValueRevert(val, CoreLibrary.AppSettings.Unit));
        }

        private void MeasurementModeWidgetOnSelectedChanged(string key)
        {
            Activity.ConfigManager.OnMeasurementModeChanged((ConfigMeasurementMode) int.Parse(key));
        }

        private void MapStepXWidgetOnValueChanged(double val)
        {
            // The displayed step goes to ConfigManager unchanged; unlike the velocity handler, no
            // reverse unit conversion is applied here.
            Activity.ConfigManager.OnMapStepXChanged(val);
        }

        private void MapStepYWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnMapStepYChanged(val);
        }

        private void MapDirectionWidgetOnValueChanged(string key)
        {
            // The direction key is parsed back to ConfigMapDirection the same way the other
            // selector keys are. OnGridChanged rewrites this selector with only this handler
            // removed.
            Activity.ConfigManager.OnMapCursorDirectionChanged((ConfigMapDirection) int.Parse(key));
        }

        private void MapGridWidgetOnValueChanged(string key)
        {
            Activity.ConfigManager.OnMapGridChanged((ConfigMapGrid) int.Parse(key));
        }
        
        private void MapSizeXWidgetOnValueChanged(double val)
        {
            // A size of 0, shown as no limit, is passed on as 0.
            Activity.ConfigManager.OnMapSizeXChanged(val);
        }

        private void MapSizeYWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnMapSizeYChanged(val);
        }
        #endregion
    }
}
