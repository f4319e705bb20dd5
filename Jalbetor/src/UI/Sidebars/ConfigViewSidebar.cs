/*
 * Mirrors the current scan configuration and the 3D volume settings into a sidebar of selectors,
 * switches and numeric widgets, and forwards the user's edits to Activity.ConfigManager. The
 * constructor inflates the layout and finds every widget first, then fills them from
 * MainApplication state, and attaches change handlers only at the end. Each public On...Changed
 * method is a notification from outside. It detaches the relevant handlers, rewrites widget
 * values, enablement and visibility through the Apply... helpers, then reattaches them, so
 * programmatic updates are never echoed back to ConfigManager as user edits. Zoom and pan option
 * lists are rebuilt from SaftConfig tables for the current measure unit.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using CoreLibrary;
using CoreLibrary.Utils;
using Jalbetor.Classes;
using Jalbetor.Ogl.Compute;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;
using System;
using System.Collections.Generic;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.UI.Sidebars
{
    public class ConfigViewSidebar : ASidebar
    {
        private CollectionSelect _zoomWidget;
        private CollectionSelect _panWidget;
        private CollectionSelect _projectionWidget;
        private CollectionSelect _typeWidget;
        private Switcher _boundingBoxWidget;
        private Switcher _miniCubeWidget;
        private NumericUpDown _colorGainWidget;
        private NumericUpDown _thresholdWidget;
        private NumericUpDown _levelWidget;
        private CollectionSelect _qualityWidget;
        private CollectionSelect _renderModeWidget;
        private CollectionSelect _fitModeWidget;
        private NumericUpDown _matrixSliceIndexWidget;
        private NumericUpDown _matrixRangeFromWidget;
        private NumericUpDown _matrixRangeToWidget;

        /// <summary>
        /// Tracks whether the main handler set is subscribed, so that AddWidgetsEventListener and
        /// RemoveWidgetsEventListener can be called repeatedly without subscribing a handler twice
        /// or removing one that is absent.
        /// </summary>
        private bool _listenersAttached = false;

        public ConfigViewSidebar(Context context) : base(context)
        {
            // InitLayout must run first, because InitParams dereferences every widget field it
            // assigns.
            InitLayout();
            InitParams();     
        }

        private void InitLayout()
        {
            // The layout is inflated into this view, so FindViewById below searches the sidebar's
            // own children.
            Inflate(Context, Resource.Layout.sidebar_config_view_content, this);
            _zoomWidget = FindViewById<CollectionSelect>(Resource.Id.widget_config_view_zoom);
            _panWidget = FindViewById<CollectionSelect>(Resource.Id.widget_config_view_pan);
            _projectionWidget = FindViewById<CollectionSelect>(Resource.Id.widget_config_view_view);
            _colorGainWidget = FindViewById<NumericUpDown>(Resource.Id.widget_config_view_gain);
            _thresholdWidget = FindViewById<NumericUpDown>(Resource.Id.widget_config_view_threshold);
            _levelWidget = FindViewById<NumericUpDown>(Resource.Id.widget_config_view_level);
            _boundingBoxWidget = FindViewById<Switcher>(Resource.Id.widget_config_view_bounding_box);
            _miniCubeWidget = FindViewById<Switcher>(Resource.Id.widget_config_view_mini_cube);
            _typeWidget = FindViewById<CollectionSelect>(Resource.Id.widget_config_view_type);
            _qualityWidget = FindViewById<CollectionSelect>(Resource.Id.widget_config_view_quality);
            _fitModeWidget = FindViewById<CollectionSelect>(Resource.Id.widget_config_view_fit);
            _renderModeWidget = FindViewById<CollectionSelect>(Resource.Id.widget_config_view_render_mode);
            _matrixSliceIndexWidget = FindViewById<NumericUpDown>(Resource.Id.widget_config_view_matrix_slice_index);
            _matrixRangeFromWidget = FindViewById<NumericUpDown>(Resource.Id.widget_config_view_matrix_range_from);
            _matrixRangeToWidget = FindViewById<NumericUpDown>(Resource.Id.widget_config_view_matrix_range_to);
        }

        private void InitParams()
        {
            var mode = Jalbetor.Utils.AppSettings.Mode;

            // Bscan config
            ApplyConfig(MainApplication.CurrentConfig);

            // Volume config
            var volume = MainApplication.Config3D;
            _boundingBoxWidget.Checked = volume.ShowVolumeBoundingBox;
            _miniCubeWidget.Checked = volume.ShowMiniCube;
            _typeWidget.SelectedKey = ((int)volume.VolumeType).ToString();
            _levelWidget.Value = volume.VolumeLevel;
            _qualityWidget.SelectedKey = ((int)volume.VolumeQuality).ToString();
            // Sets the level and quality enablement to match the stored volume type.
            OnVolumeTypeChanged(volume.VolumeType);

            OnMeasureUnitChanged(CoreLibrary.AppSettings.Unit);    
            // Applies developer-mode visibility to the projection widgets and the slice seekbars.
            OnDeveloperModeChanged(CoreLibrary.AppSettings.IsDeveloperEnabled);

            // Attach listeners
            AddWidgetsEventListener();
        }

        #region PUBLIC IMPLEMENTATIONS

        /// <summary>
        /// Rebuilds the zoom and pan titles and option lists for the new unit. Each title resource
        /// is a format string whose placeholder receives the localized unit name. Millimetres are
        /// used for any unit other than Inch.
        /// </summary>
        public override void OnMeasureUnitChanged(MeasureUnit unit)
        {
            var ctx = Activity;
            string mm = ctx.GetText(Resource.String.unit_milli_meter);
            string inch = ctx.GetText(Resource.String.unit_inch);

            string unitStr = mm;
            if (unit == MeasureUnit.Inch)
                unitStr = inch;

            var configZoomText = ctx.GetText(Resource.String.label_config_3d_zoom_val);
            _zoomWidget.Title = string.Format(configZoomText, unitStr);

            var configPandText = ctx.GetText(Resource.String.label_config_3d_pan_val);
            _panWidget.Title = string.Format(configPandText, unitStr);

            var config = MainApplication.CurrentConfig;
            _zoomWidget.Collection = GetZooms(unit);
            // Pan options depend on the current zoom, so they are rebuilt from the stored
            // ZoomFactor rather than from the zoom widget.
            _panWidget.Collection = GetPans(config.ZoomFactor, unit);
        }

        public override void OnModeChanged(ModeOption mode)
        {
            // Handlers are removed around ApplyConfig so that setting widget values does not send
            // the same values back through the callbacks.
            RemoveWidgetsEventListener();
            ApplyConfig(MainApplication.CurrentConfig);
            AddWidgetsEventListener();  
        }

        public override void OnBscanChanged()
        {
            RemoveWidgetsEventListener();
            // Same refresh as OnModeChanged, but it reads the configuration owned by the current
            // B-scan rather than MainApplication.CurrentConfig.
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
        /// Updates render-mode enablement and the slice seekbars when the measurement mode
        /// switches. The handlers are detached meanwhile, because ApplyMeasurementMode also
        /// rewrites seekbar values.
        /// </summary>
        public void OnMeasurementModeChanged(ConfigMeasurementMode mode)
        {
            RemoveWidgetsEventListener();
            ApplyMeasurementMode(mode);
            AddWidgetsEventListener();
        }

        public void OnSoftwareGainChanged(int value)
        {
            // Only the gain handler is detached, since this value is the only one being written.
            _colorGainWidget.ValueChanged -= ColorGainWidgetOnValueChanged;
            _colorGainWidget.Value = value;
            _colorGainWidget.ValueChanged += ColorGainWidgetOnValueChanged;
        }

        /// <summary>
        /// The iso level is editable only for MarchingCubes and the MIP quality only for MIP. Both
        /// also require ConfigManager to report the VolumeConfig property as enabled.
        /// </summary>
        public void OnVolumeTypeChanged(ConfigVolumeType type)
        {
            var cfg = typeof(VolumeConfig);
            _levelWidget.Enabled = ConfigManager.IsEnabledConfig("VolumeLevel", cfg) && type == ConfigVolumeType.MarchingCubes;
            _qualityWidget.Enabled = ConfigManager.IsEnabledConfig("VolumeQuality", cfg) && type == ConfigVolumeType.MIP;
        }

        /// <summary>
        /// The argument is not used. ApplySeekbar reads the render mode from
        /// MainApplication.CurrentConfig to choose between the single-slice and range seekbars.
        /// </summary>
        public void OnMatrixRenderChanged(ConfigRenderMode2D value)
        {
            RemoveSeekbarEventListener();
            ApplySeekbar();
            AddSeekbarEventListener();
        }

        public void OnSeekbarValueChanged(int min, int max)
        {
            RemoveSeekbarEventListener();
            ApplySeekbar();
            AddSeekbarEventListener();
        }

        /// <summary>
        /// A reconstruction step can change the slice count, so the allowed projections are
        /// recomputed together with the seekbars.
        /// </summary>
        public void OnReconstructionStepChanged()
        {
            RemoveSeekbarEventListener();
            ApplySeekbar();
            ApplyProjectionValues();
            AddSeekbarEventListener();
        }

        public void OnProjectionChanged(ConfigProjectionView view)
        {
            RemoveWidgetsEventListener();
            ApplyProjectionView(view);
            ApplySeekbar();
            AddWidgetsEventListener();
        }

        /// <summary>
        /// Grid changes can alter the map's slice depth, which controls both the seekbar bounds and
        /// whether projection key 1 is offered.
        /// </summary>
        public void OnGridChanged(ConfigMapGrid grid)
        {
            RemoveSeekbarEventListener();
            ApplySeekbar();
            ApplyProjectionValues();
            AddSeekbarEventListener();
        }

        public void OnMapAreaChanged()
        {
            RemoveSeekbarEventListener();
            ApplySeekbar();
            AddSeekbarEventListener();
        }

        public void OnMapItemDeleted()
        {
            RemoveSeekbarEventListener();
            ApplySeekbar();
            ApplyProjectionValues();
            AddSeekbarEventListener();
        }

        public void OnMapItemAdded()
        {
            RemoveSeekbarEventListener();
            ApplySeekbar();
            ApplyProjectionValues();
            AddSeekbarEventListener();
        }

        /// <summary>
        /// Zoom and pan are detached together, because changing zoom replaces the pan collection
        /// and reselects the pan, which would otherwise raise a pan change.
        /// </summary>
        public void OnZoomChanged(int zoom)
        {
            // detach event
            _zoomWidget.SelectedChanged -= ZoomWidgetOnSelectedChanged;
            _panWidget.SelectedChanged -= PanWidgetOnSelectedChanged;

            _zoomWidget.SelectedKey = zoom.ToString();
            // The pan list is rebuilt for the new zoom before the stored pan index is reselected,
            // so the key is looked up among the new entries.
            _panWidget.Collection = GetPans(zoom, CoreLibrary.AppSettings.Unit);
            _panWidget.SelectedKey = MainApplication.CurrentConfig.PanIndex.ToString();

            // attach event
            _zoomWidget.SelectedChanged += ZoomWidgetOnSelectedChanged;
            _panWidget.SelectedChanged += PanWidgetOnSelectedChanged;
        }

        public void OnPanChanged(int pan)
        {
            // detach event
            _panWidget.SelectedChanged -= PanWidgetOnSelectedChanged;

            _panWidget.SelectedKey = pan.ToString();

            // attach event
            _panWidget.SelectedChanged += PanWidgetOnSelectedChanged;
        }

        /// <summary>
        /// The argument is not used. Visibility is driven by
        /// CoreLibrary.AppSettings.IsDeveloperEnabled inside ApplyProjectionView and ApplySeekbar.
        /// </summary>
        public void OnDeveloperModeChanged(bool enabled)
        {
            RemoveWidgetsEventListener();
            ApplyProjectionView(MainApplication.CurrentConfig.ProjectionType);
            ApplySeekbar();
            AddWidgetsEventListener();
        }

        #endregion

        #region PROTECTED FUNCTIONS

        /// <summary>
        /// Copies a B-scan style configuration into the widgets. Callers detach the handlers before
        /// calling it. The constructor calls it before any handler is attached.
        /// </summary>
        protected void ApplyConfig(BscanConfig config)
        {
            _colorGainWidget.Value = config.ColorGain;
            _thresholdWidget.Value = config.Threshold;
            _renderModeWidget.SelectedKey = ((int)config.RenderMode).ToString();
            _fitModeWidget.SelectedKey = ((int)config.FitMode).ToString();

            var unit = CoreLibrary.AppSettings.Unit;
            // Each Collection is assigned before its SelectedKey, so the key refers to the freshly
            // built entries. Zoom keys are indices into SaftConfig.ZoomRanges.
            _zoomWidget.Collection = GetZooms(unit);
            _zoomWidget.SelectedKey = config.ZoomFactor.ToString();
            _panWidget.Collection = GetPans(config.ZoomFactor, unit);
            _panWidget.SelectedKey = config.PanIndex.ToString();

            _colorGainWidget.Enabled = ConfigManager.IsEnabledConfig("ColorGain");
            _thresholdWidget.Enabled = ConfigManager.IsEnabledConfig("Threshold");
            _zoomWidget.Enabled = ConfigManager.IsEnabledConfig("ZoomFactor");
            _panWidget.Enabled = ConfigManager.IsEnabledConfig("PanIndex");

            // apply measurement mode
            ApplyMeasurementMode(config.MeasurementMode);

            // apply projection
            ApplyProjectionView(config.ProjectionType);
        }

        /// <summary>
        /// Render mode and the slice widgets are enabled when RenderMode is an enabled config and
        /// either the app is in Map mode, or the measurement mode is Matrix in Bscan or Crack mode.
        /// For example, Matrix in Crack mode enables them, and any non-Matrix mode in Bscan
        /// disables them.
        /// </summary>
        protected void ApplyMeasurementMode(ConfigMeasurementMode mode)
        {
            var appMode = Jalbetor.Utils.AppSettings.Mode;
            var enabled = ConfigManager.IsEnabledConfig("RenderMode")
                && ((mode == ConfigMeasurementMode.Matrix
                    && (appMode == ModeOption.Bscan
                        || appMode == ModeOption.Crack))
                    || appMode == ModeOption.Map);

            _renderModeWidget.Enabled = enabled;
            _matrixSliceIndexWidget.Enabled = enabled;
            _matrixRangeFromWidget.Enabled = enabled;
            _matrixRangeToWidget.Enabled = enabled;

            // Seekbar bounds and the allowed projections are refreshed as well, since both depend
            // on the active mode.
            ApplySeekbar();
            ApplyProjectionValues();
        }

        /// <summary>
        /// Selects the projection and shows the threshold, level, bounding box, mini cube, type and
        /// quality widgets only for the Volume view in developer mode. Fit mode is shown for every
        /// view except Volume.
        /// </summary>
        protected void ApplyProjectionView(ConfigProjectionView view)
        {
            _projectionWidget.SelectedKey = ((int)view).ToString();

            // Change config widget
            if (view == ConfigProjectionView.Volume &&
                CoreLibrary.AppSettings.IsDeveloperEnabled)
            {
                _thresholdWidget.Visibility = ViewStates.Visible;
                _levelWidget.Visibility = ViewStates.Visible;
                _boundingBoxWidget.Visibility = ViewStates.Visible;
                _miniCubeWidget.Visibility = ViewStates.Visible;
                _typeWidget.Visibility = ViewStates.Visible;
                _qualityWidget.Visibility = ViewStates.Visible;
            }
            else
            {
                _thresholdWidget.Visibility = ViewStates.Gone;
                _levelWidget.Visibility = ViewStates.Gone;
                _boundingBoxWidget.Visibility = ViewStates.Gone;
                _miniCubeWidget.Visibility = ViewStates.Gone;
                _typeWidget.Visibility = ViewStates.Gone;
                _qualityWidget.Visibility = ViewStates.Gone;
            }

            if (view != ConfigProjectionView.Volume)
                _fitModeWidget.Visibility = ViewStates.Visible;
            else
                _fitModeWidget.Visibility = ViewStates.Gone;

            // Change matrix projection widget title
            var ctx = Context;
            string slice = ctx.GetText(Resource.String.label_config_2d_matrix_slice);
            string range = ctx.GetText(Resource.String.label_config_2d_matrix_range);
            string rangeTo = ctx.GetText(Resource.String.label_config_2d_matrix_range_to);
            // The slice and range titles contain an {axis} placeholder. It becomes Z for the CScan
            // view and Y for every other view.
            if (view == ConfigProjectionView.CScan)
            {
                _matrixSliceIndexWidget.Title = slice.Replace("{axis}", "Z");
                _matrixRangeFromWidget.Title = range.Replace("{axis}", "Z");
                _matrixRangeToWidget.Title = rangeTo.Replace("{axis}", "Z");
            }
            else
            {
                _matrixSliceIndexWidget.Title = slice.Replace("{axis}", "Y");
                _matrixRangeFromWidget.Title = range.Replace("{axis}", "Y");
                _matrixRangeToWidget.Title = rangeTo.Replace("{axis}", "Y");
            }
        }

        /// <summary>
        /// Offers or hides projection key 1 depending on how many slices the data has. The slice
        /// count comes from the current config in Bscan and Crack modes, and from the Z extent of
        /// the selected map area in Map mode. It stays 1 in any other mode.
        /// </summary>
        private void ApplyProjectionValues()
        {
            var sliceCount = 1;
            switch (Jalbetor.Utils.AppSettings.Mode)
            {
                case ModeOption.Bscan:
                case ModeOption.Crack:
                    sliceCount = MainApplication.CurrentConfig.SliceCount;
                    break;
                
                case ModeOption.Map:
                    var mm = MainApplication.CurrentMap;
                    var dataArea = mm.AreaSizeInPx(mm.SelectedDataArea);
                    sliceCount = (int)dataArea.Z;
                    break;
            }

            if (sliceCount > 1)
            {
                // With more than one slice every projection is allowed, so any skipped keys are
                // released.
                if (_projectionWidget.SkipKeys.Count > 0)
                {
                    _projectionWidget.SkipKeys.Clear();
                }
            }
            else
            {
                // With a single slice, key 1 is added to SkipKeys once, and the Contains check
                // keeps it from being added twice.
                var key = 1.ToString();
                if (!_projectionWidget.SkipKeys.Contains(key))
                {
                    _projectionWidget.SkipKeys.Add(key);
                    // Assigning the key to itself runs the SelectedKey setter again after the skip
                    // list changed.
                    _projectionWidget.SelectedKey = _projectionWidget.SelectedKey;
                }
            }
        }

        /// <summary>
        /// Sets the slice seekbars to the range 0 to ConfigManager.GetMaxSliceIndex() and loads the
        /// stored slice range. The single-slice widget shares SliceEndIndex with the range-end
        /// widget, because both report through MatrixRangeToWidgetOnValueChanged.
        /// </summary>
        private void ApplySeekbar()
        {
            var config = MainApplication.CurrentConfig;
            var max = ConfigManager.GetMaxSliceIndex();

            _matrixSliceIndexWidget.Min = _matrixRangeFromWidget.Min = _matrixRangeToWidget.Min = 0;
            _matrixSliceIndexWidget.Max = _matrixRangeFromWidget.Max = _matrixRangeToWidget.Max = max;

            _matrixSliceIndexWidget.Value = _matrixRangeToWidget.Value = config.SliceEndIndex;
            _matrixRangeFromWidget.Value = config.SliceStartIndex;

            // When the maximum slice index is 0 there is only one slice, so the render mode
            // selector is hidden.
            _renderModeWidget.Visibility = max > 0 ? ViewStates.Visible : ViewStates.Gone;

            if (max > 0 && CoreLibrary.AppSettings.IsDeveloperEnabled)
            {
                // Render mode 0 shows the single-slice widget, and Range shows the from and to
                // pair. Both stay hidden outside developer mode.
                _matrixSliceIndexWidget.Visibility = config.RenderMode == 0 ? ViewStates.Visible : ViewStates.Gone;
                _matrixRangeFromWidget.Visibility = _matrixRangeToWidget.Visibility = config.RenderMode == ConfigRenderMode2D.Range ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                _matrixSliceIndexWidget.Visibility = ViewStates.Gone;
                _matrixRangeFromWidget.Visibility = _matrixRangeToWidget.Visibility = ViewStates.Gone;
            }
        }

        private void AddWidgetsEventListener()
        {
            if (_listenersAttached)
                return;

            _colorGainWidget.ValueChanged += ColorGainWidgetOnValueChanged;
            _thresholdWidget.ValueChanged += ThresholdWidgetOnValueChanged;
            _renderModeWidget.SelectedChanged += RenderModeWidgetOnSelectedChanged;
            _zoomWidget.SelectedChanged += ZoomWidgetOnSelectedChanged;
            _panWidget.SelectedChanged += PanWidgetOnSelectedChanged;
            _boundingBoxWidget.CheckedChanged += BoundingBoxSwitchOnCheckedChanged;
            _miniCubeWidget.CheckedChanged += MiniCubeSwitchOnCheckedChanged;
            _typeWidget.SelectedChanged += TypeWidgetOnSelectedChanged;
            _levelWidget.ValueChanged += LevelWidgetOnValueChanged;
            _qualityWidget.SelectedChanged += QualityWidgetOnSelectedChanged;
            _projectionWidget.SelectedChanged += ProjectionWidgetOnSelectedChanged;
            _fitModeWidget.SelectedChanged += FitModeWidgetOnSelectedChanged;
            // Seekbar handlers are attached as part of the main set, but the seekbar pair below is
            // also called on its own by the slice-related notifications.
            AddSeekbarEventListener();

            _listenersAttached = true;
        }
        
        private void RemoveWidgetsEventListener()
        {
            if (!_listenersAttached)
                return;

            _colorGainWidget.ValueChanged -= ColorGainWidgetOnValueChanged;
            _thresholdWidget.ValueChanged -= ThresholdWidgetOnValueChanged;
            _renderModeWidget.SelectedChanged -= RenderModeWidgetOnSelectedChanged;
            _zoomWidget.SelectedChanged -= ZoomWidgetOnSelectedChanged;
            _panWidget.SelectedChanged -= PanWidgetOnSelectedChanged;
            _boundingBoxWidget.CheckedChanged -= BoundingBoxSwitchOnCheckedChanged;
            _miniCubeWidget.CheckedChanged -= MiniCubeSwitchOnCheckedChanged;
            _typeWidget.SelectedChanged -= TypeWidgetOnSelectedChanged;
            _levelWidget.ValueChanged -= LevelWidgetOnValueChanged;
            _qualityWidget.SelectedChanged -= QualityWidgetOnSelectedChanged;
            _projectionWidget.SelectedChanged -= ProjectionWidgetOnSelectedChanged;
            _fitModeWidget.SelectedChanged -= FitModeWidgetOnSelectedChanged;
            RemoveSeekbarEventListener();

            _listenersAttached = false;
        }

        /// <summary>
        /// Unlike the main set, these calls have no guard flag, so each Add is paired with a
        /// preceding Remove by its callers.
        /// </summary>
        private void AddSeekbarEventListener()
        {
            // The single-slice widget deliberately uses the range-end handler, so picking a slice
            // moves the end of the range.
            _matrixSliceIndexWidget.ValueChanged += MatrixRangeToWidgetOnValueChanged;
            _matrixRangeFromWidget.ValueChanged += MatrixRangeFromWidgetOnValueChanged;
            _matrixRangeToWidget.ValueChanged += MatrixRangeToWidgetOnValueChanged;
        }

        private void RemoveSeekbarEventListener()
        {
            _matrixSliceIndexWidget.ValueChanged -= MatrixRangeToWidgetOnValueChanged;
            _matrixRangeFromWidget.ValueChanged -= MatrixRangeFromWidgetOnValueChanged;
            _matrixRangeToWidget.ValueChanged -= MatrixRangeToWidgetOnValueChanged;
        }

        /// <summary>
        /// Builds the zoom options, keyed by index into SaftConfig.ZoomRanges and labelled with the
        /// range converted to the unit. Inch labels get one decimal place and millimetre labels
        /// none.
        /// </summary>
        private Dictionary<string, string> GetZooms(MeasureUnit unit)
        {
            var zoomRanges = SaftConfig.ZoomRanges;
            int precision = unit == MeasureUnit.Inch ? 1 : 0;

            var dic = new Dictionary<string, string>();
            for (int i = 0; i < zoomRanges.Length; i++)
            {
                dic.Add(i.ToString(), 
                    MathHelper.FormatNumber(MathHelper.ToMeasureValue(zoomRanges[i], unit),
                    precision));
            }
            return dic;
        }

        /// <summary>
        /// Builds pan options for a zoom index, which must be valid for both PanRanges and
        /// ZoomRanges. PanRanges[zoom] is the number of steps on each side of the centre.
        /// </summary>
        private Dictionary<string, string> GetPans(int zoom, MeasureUnit unit)
        {
            var pan = SaftConfig.PanRanges[zoom];

            // A zoom with no pan steps offers only the centred option, key "0".
            if (pan == 0)
            {
                var dic = new Dictionary<string, string>();
                dic.Add($"{0}", $"{0}");
                return dic;
            }
            else
            {              
                int precision = unit == MeasureUnit.Inch ? 1 : 0;
                // Each pan step is a quarter of the zoom range. For example, a range of 40 with 2
                // steps yields keys -2 to 2 and offsets -20, -10, 0, 10 and 20 before unit
                // conversion, giving 2 × steps + 1 entries.
                var intv = SaftConfig.ZoomRanges[zoom] / 4f;
                var dic = new Dictionary<string, string>();
                for (var i = -pan; i <= pan; ++i)
                {
                    dic.Add(i.ToString(),
                        MathHelper.FormatNumber(MathHelper.ToMeasureValue(i * intv, unit),
                        precision));
                }

                return dic;
            }
        }

        #endregion

        #region CALLBACKS

        /// <summary>
        /// Keys are the integer strings produced by GetZooms, so int.Parse receives a zoom index.
        /// </summary>
        private void ZoomWidgetOnSelectedChanged(string key)
        {
            var zoom = int.Parse(key);
            Activity.ConfigManager.OnZoomChanged(zoom);
        }

        private void PanWidgetOnSelectedChanged(string key)
        {
            var pan = int.Parse(key);
            Activity.ConfigManager.OnPanChanged(pan);
        }

        private void ColorGainWidgetOnValueChanged(double val)
        {
            // The widget reports a double, and the gain is truncated to int before it is
            // forwarded.
            Activity.ConfigManager.OnSoftwareGainChanged((int)val);
        }

        private void ThresholdWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnThresholdChanged((float)val);
        }

        private void BoundingBoxSwitchOnCheckedChanged(bool val)
        {
            Activity.ConfigManager.OnVolumeBoundingBoxChanged(val);
        }

        private void MiniCubeSwitchOnCheckedChanged(bool val)
        {
            Activity.ConfigManager.OnVolumeMiniCubeChanged(val);
        }

        private void TypeWidgetOnSelectedChanged(string key)
        {
            // Type keys are the integer values of ConfigVolumeType, matching the keys written in
            // InitParams.
            Activity.ConfigManager.OnVolumeTypeChanged((ConfigVolumeType)int.Parse(key));
        }

        private void QualityWidgetOnSelectedChanged(string key)
        {
            Activity.ConfigManager.OnVolumeMipQualityChanged((ConfigMipQuality)int.Parse(key));
        }

        private void LevelWidgetOnValueChanged(double val)
        {
            Activity.ConfigManager.OnVolumeIsoLevelChanged((float)val);
        }

        private void RenderModeWidgetOnSelectedChanged(string key)
        {
            Activity.ConfigManager.OnRenderModeChanged((ConfigRenderMode2D)int.Parse(key));
        }
        
        /// <summary>
        /// Clamps the start to at most one below the current end, so that start stays below end.
        /// For example, with end 10 a value of 12 is sent as 9. Only the forwarded value is
        /// clamped, and the widget itself is not changed here.
        /// </summary>
        private void MatrixRangeFromWidgetOnValueChanged(double val)
        {
            var end = (int)_matrixRangeToWidget.Value;
            val = MathHelper.Clamp(val, _matrixRangeFromWidget.Min, end - 1);

            Activity.ConfigManager.OnRangeChanged((int)val, end);
        }

        /// <summary>
        /// Handles both the single-slice widget and the range-end widget. In render mode 0 the end
        /// may go down to Min. Otherwise it must stay at least one above the start.
        /// </summary>
        private void MatrixRangeToWidgetOnValueChanged(double val)
        {
            var config = MainApplication.CurrentConfig;
            var start = (int) _matrixRangeFromWidget.Value;

            val = MathHelper.Clamp(val,
                (config.RenderMode == 0) ? _matrixRangeToWidget.Min : start + 1,
                _matrixRangeToWidget.Max);

            // In single-slice mode a value below the start pulls the start down to it. For
            // example, start 5 and value 3 sends (3, 3). In range mode the same input is clamped
            // to 6 and sends (5, 6).
            if(config.RenderMode == 0 && val < start)
                start = (int) val;

            Activity.ConfigManager.OnRangeChanged(start, (int) val);
        }

        /// <summary>
        /// Projection changes are routed to the ConfigManager handler for the active app mode. In
        /// any other mode the change is not forwarded.
        /// </summary>
        private void ProjectionWidgetOnSelectedChanged(string key)
        {
            var view = (ConfigProjectionView)int.Parse(key);
            switch (Jalbetor.Utils.AppSettings.Mode)
            {
                case ModeOption.Bscan:
                    Activity.ConfigManager.OnBscanProjectionChanged(view);
                    break;

                case ModeOption.Crack:
                    Activity.ConfigManager.OnCrackProjectionChanged(view);
                    break;

                case ModeOption.Map:
                    Activity.ConfigManager.OnMapProjectionChanged(view);
                    break;
            }
        }

        /// <summary>
        /// Fit changes follow the same mode-based routing as the projection. Keys are ConfigFitMode
        /// values, matching those written in ApplyConfig.
        /// </summary>
        private void FitModeWidgetOnSelectedChanged(string key)
        {
            var mode = (ConfigFitMode) int.Parse(key);
            switch (Jalbetor.Utils.AppSettings.Mode)
            {
                case ModeOption.Bscan:
                    Activity.ConfigManager.OnBscanFitChanged(mode);
                    break;

                case ModeOption.Crack:
                    Activity.ConfigManager.OnCrackFitChanged(mode);
                    break;

                case ModeOption.Map:
                    Activity.ConfigManager.OnMapFitChanged(mode);
                    break;
            }
        }

        #endregion

    }
}
