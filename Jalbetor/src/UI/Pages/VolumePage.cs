/*
 * Shows a 3D volume of reconstructed scan data, with a top bar listing the X, Y and Z sizes and
 * per-voxel steps, and recomputes that volume when configuration callbacks arrive. Most change
 * callbacks go through RequireDataCalculation, which acts only while the volume page is current
 * and hands off to Refresh. Refresh runs ShotOnBscan or ShotOnMap on a thread-pool thread, chosen
 * by the app mode. Those methods queue each plot step and block on a ManualResetEvent until its
 * completion callback fires, so the steps run strictly in order. A BackgroundWorker waits for map
 * cursor changes and rebuilds the map volume; all ShotOnMap calls share _shotLock, so map rebuilds
 * do not overlap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using CoreLibrary;
using CoreLibrary.Utils;
using Jalbetor.Classes;
using Jalbetor.Ogl.Compute;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;
using OpenTK;
using XamarinControls;
using AppSettings = Jalbetor.Utils.AppSettings;

namespace Jalbetor.UI.Pages
{
    public class VolumePage : APage, ILogPage
    {
        /// <summary>
        /// OnMapCursorChanged signals this event and the cursor worker waits on it. It is reset
        /// whenever the worker is started, so a signal from before the page became visible does not
        /// trigger a rebuild.
        /// </summary>
        private readonly ManualResetEvent _mapCursorSync = new ManualResetEvent(false);

        public VolumePage(Context context) : base(context)
        {
            InitLayout();
            InitParams();
        }

        private VolumeImage _plot;
        private RangeSeekbar _seekbar;
        private LinearLayout _topBarView;
        private TopBarItem _xBarItem, _yBarItem, _zBarItem;
        private TopBarItem _xStepBarItem, _yStepBarItem, _zStepBarItem;
        private FloatingActionButton _shotBtn;

        /// <summary>
        /// _size holds the volume extent in millimetres and _stepSize the extent of one voxel. The
        /// shot methods write both and UpdateSizeText reads them.
        /// </summary>
        private Vector3 _size;
        private Vector3 _stepSize;

        private void InitLayout()
        {
            Inflate(Context, Resource.Layout.pane_volume, this);

            // Cancellation is supported because the worker's loop polls CancellationPending. The
            // worker is started and cancelled as the page is shown or hidden.
            _mapCursorWorker = new BackgroundWorker {WorkerReportsProgress = false, WorkerSupportsCancellation = true};
            _mapCursorWorker.DoWork += MapCursorWorkerOnDoWork;
            _mapCursorWorker.RunWorkerCompleted += MapCursorWorkerOnRunWorkerCompleted;
            
            _plot = FindViewById<VolumeImage>(Resource.Id.volumePlot);
            _seekbar = FindViewById<RangeSeekbar>(Resource.Id.volumeSeekbar);
            _shotBtn = FindViewById<FloatingActionButton>(Resource.Id.volumeFab);

            _topBarView = new LinearLayout(Context) {Orientation = Orientation.Horizontal, ShowDividers = ShowDividers.Middle};
            _topBarView.SetDividerDrawable(Context.GetDrawable(Resource.Drawable.divider_top));

            // A width of 0 with weight 1 makes the six items share the bar width equally, and -1
            // is MATCH_PARENT for the height.
            _xBarItem = new TopBarItem(Context) {LayoutParameters = new LinearLayout.LayoutParams(0, -1) {Weight = 1}, TitleLabel = Context.GetText(Resource.String.lblX), UnitLabel = "mm", ShowLabelOnZero = true, ZeroLabel = "----"};
            _xBarItem.SetValue(0, 0);
            _yBarItem = new TopBarItem(Context) {LayoutParameters = new LinearLayout.LayoutParams(0, -1) {Weight = 1}, TitleLabel = Context.GetText(Resource.String.lblY), UnitLabel = "mm", ShowLabelOnZero = true, ZeroLabel = "----"};
            _yBarItem.SetValue(0, 0);
            _zBarItem = new TopBarItem(Context) {LayoutParameters = new LinearLayout.LayoutParams(0, -1) {Weight = 1}, TitleLabel = Context.GetText(Resource.String.lblZ), UnitLabel = "mm", ShowLabelOnZero = true, ZeroLabel = "----"};
            _zBarItem.SetValue(0, 0);

            _xStepBarItem = new TopBarItem(Context) {LayoutParameters = new LinearLayout.LayoutParams(0, -1) {Weight = 1}, TitleLabel = "∆ " + Context.GetText(Resource.String.lblX), ShowLabelOnZero = true, ZeroLabel = "----"};
            _xStepBarItem.SetValue(0, 2);
            _yStepBarItem = new TopBarItem(Context) {LayoutParameters = new LinearLayout.LayoutParams(0, -1) {Weight = 1}, TitleLabel = "∆ " + Context.GetText(Resource.String.lblY), ShowLabelOnZero = true, ZeroLabel = "----"};
            _yStepBarItem.SetValue(0, 2);
            _zStepBarItem = new TopBarItem(Context) {LayoutParameters = new LinearLayout.LayoutParams(0, -1) {Weight = 1}, TitleLabel = "∆ " + Context.GetText(Resource.String.lblZ), ShowLabelOnZero = true, ZeroLabel = "----"};
            _zStepBarItem.SetValue(0, 2);

            _topBarView.AddView(_xBarItem);
            _topBarView.AddView(_yBarItem);
            _topBarView.AddView(_zBarItem);
            _topBarView.AddView(_xStepBarItem);
            _topBarView.AddView(_yStepBarItem);
            _topBarView.AddView(_zStepBarItem);
        }

        private void InitParams()
        {
            // The plot starts paused and is resumed only when the volume page is selected or the
            // activity resumes on it.
            _size = _stepSize = Vector3.Zero;
            _plot.OnPause();

            _plot.Loaded += PlotOnLoaded;
            // Subscribing here and then calling EnsureSeekbar, which removes and re-adds the
            // handler, still leaves exactly one subscription.
            _seekbar.ValueChanged += SeekbarOnValueChanged;
            EnsureSeekbar();

            _shotBtn.Click += ShotBtnOnClick;

            // Applies the current emulation and unit settings once, so the button visibility and
            // bar formats match the configuration from the start.
            OnEmulateData(MainApplication.ConfigUI.EmulateData);
            OnMeasureUnitChanged(CoreLibrary.AppSettings.Unit);
        }

        public override View TopBarContent => _topBarView;

        public Dictionary<string, long> DebugLog => _plot.GetDebugLog(MainApplication.CurrentConfig.MeasurementMode);

        #region Page

        public override void OnPageSelected(PageContentType key)
        {
            // Entering the page resumes rendering, shows a loading indicator that PlotOnLoaded
            // hides, and starts the cursor worker. Leaving the page pauses the plot and cancels
            // the worker.
            if (key == PageContentType.Volume)
            {
                _plot.OnResume();
                Activity.ShowLoading(Activity.GetString(Resource.String.da_shot));
                // The flag is set before starting. If the worker is still busy finishing a
                // cancelled run, its completion handler then restarts it.
                _mapCursorRunRequested = true;
                _mapCursorSync.Reset();
                if (!_mapCursorWorker.IsBusy)
                    _mapCursorWorker.RunWorkerAsync();
            }
            else
            {
                _plot.OnPause();
                // Clearing the flag stops MapCursorWorkerOnRunWorkerCompleted from restarting the
                // worker once the cancellation finishes.
                _mapCursorRunRequested = false;
                if (_mapCursorWorker.IsBusy)
                    _mapCursorWorker.CancelAsync();
            }
        }
        
        public override void OnActivityResume()
        {
            // Only the visible volume page restarts rendering and the cursor worker; the steps
            // mirror OnPageSelected.
            if (Owner.CurrentItem != PageContentType.Volume)
                return;
            
            _plot.OnResume();
            Activity.ShowLoading(Activity.GetString(Resource.String.da_shot));
            
            _mapCursorRunRequested = true;
            _mapCursorSync.Reset();
            if (!_mapCursorWorker.IsBusy)
                _mapCursorWorker.RunWorkerAsync();
        }

        public override void OnActivityPause()
        {
            _plot.OnPause();
            _mapCursorRunRequested = false;
            if (_mapCursorWorker.IsBusy)
                _mapCursorWorker.CancelAsync();
        }

        #endregion

        #region Units

        /// <summary>
        /// Inches show one decimal for sizes and three for steps. Millimetres show none for
        /// sizes and two for steps. Any other unit keeps the previous format.
        /// </summary>
        public override void OnMeasureUnitChanged(MeasureUnit unit)
        {
            if (unit == MeasureUnit.Inch)
            {
                _xBarItem.Decimals = _yBarItem.Decimals = 
                    _zBarItem.Decimals = 1;
                _xStepBarItem.Decimals = _yStepBarItem.Decimals =
                    _zStepBarItem.Decimals = 3;
                _xBarItem.UnitLabel = _yBarItem.UnitLabel =
                    _zBarItem.UnitLabel = Context.GetText(Resource.String.dimen_distance_inch);
            }
            else if (unit == MeasureUnit.Mm)
            {
                _xBarItem.Decimals = _yBarItem.Decimals =
                    _zBarItem.Decimals = 0;
                _xStepBarItem.Decimals = _yStepBarItem.Decimals =
                    _zStepBarItem.Decimals = 2;
                _xBarItem.UnitLabel = _yBarItem.UnitLabel =
                    _zBarItem.UnitLabel = Context.GetText(Resource.String.unit_mm);
            }
            
            // Refreshes the bar values so the new unit conversion and decimal counts show at once.
            UpdateSizeText();
        }

        #endregion

        #region Configuration

        public void OnModeChanged(ModeOption mode, bool pageChanged, Action onComplete = null)
        {
            // Only Bscan, Crack and Map have a volume; any other mode just completes.
            switch (mode)
            {
                case ModeOption.Bscan:
                case ModeOption.Crack:
                case ModeOption.Map:
                    
                    EnsureSeekbar();
                    // A reload happens only when this page is on screen and the mode change did
                    // not come with a page switch. In that case the store is reallocated and
                    // recomputed; otherwise the plot is only cleared.
                    var needReload = Owner.CurrentItem == PageContentType.Volume && !pageChanged;
                
                    if (needReload)
                        _plot.ReallocateStore();
                    else
                        _plot.Clear();
                
                    if (needReload)
                        RequireDataCalculation(ReloadVariant.PerShot, false, onComplete);
                    else
                        onComplete?.Invoke();
                    
                    break;
                default:
                    onComplete?.Invoke();
                    return;
            }
        }

        public void OnMapChanged(Action onComplete = null)
        {
            EnsureSeekbar();
            // Map, B-scan and crack changes all force a per-shot recompute. Passing updateSize
            // makes the shot method render right after the new sizes are set.
            RequireDataCalculation(ReloadVariant.PerShot, true, onComplete);
        }

        public void OnBscanChanged(Action onComplete = null)
        {
            EnsureSeekbar();
            RequireDataCalculation(ReloadVariant.PerShot, true, onComplete);
        }

        public void OnCrackChanged(Action onComplete = null)
        {
            EnsureSeekbar();
            RequireDataCalculation(ReloadVariant.PerShot, true, onComplete);
        }

        public void OnMeasurementModeChanged(ConfigMeasurementMode mode)
        {
            EnsureSeekbar();
            // ReloadVariant.No makes both shot methods reconstruct from measured and raw data
            // rather than reuse stored reconstructions.
            RequireDataCalculation(ReloadVariant.No, true);
        }

        public void OnSoftwareGainChanged(int value)
        {
            if (Owner.CurrentItem != PageContentType.Volume)
                return;
            
            // Gain, threshold and iso-level changes do not recompute the volume. Only the iso
            // surface is regenerated, and only for marching cubes, before the plot renders.
            _plot.QueueEvent(() =>
            {
                if (MainApplication.Config3D.VolumeType == ConfigVolumeType.MarchingCubes)
                    _plot.GenerateIsoSurface();
                _plot.Render();
            });
        }

        public void OnHardwareGainChanged(int value)
        {
            OnHardwareParamChanged();
        }

        public void OnHardwareParamChanged()
        {
            // Hardware changes only clear the plot. The volume is rebuilt by a later shot or
            // recompute.
            _plot.Clear();
        }

        public void OnReconstructorParamChanged()
        {
            // Uses the defaults: reconstruct from raw data, with no size update.
            RequireDataCalculation();
        }

        public void OnReconstructionStepChanged()
        {
            EnsureSeekbar();
            RequireDataCalculation();
        }

        public void OnRenderParamChanged()
        {
            _plot.Render();
        }

        public void OnVelocityValueChanged()
        {
            OnReconstructorParamChanged();
        }

        public void OnZoomPan()
        {
            RequireDataCalculation();
        }

        public void OnGridChanged(ConfigMapGrid grid)
        {
            EnsureSeekbar();
            // The store is reallocated only while the page is visible. RequireDataCalculation does
            // nothing but complete when the page is hidden.
            if (Owner.CurrentItem == PageContentType.Volume)
                _plot.ReallocateStore();
            
            RequireDataCalculation(ReloadVariant.PerShot);
        }

        public void OnMapItemAdded()
        {
            // Adding an item only refreshes the seekbar; the volume is not recomputed here.
            EnsureSeekbar();
        }

        public void OnMapItemDeleted()
        {
            EnsureSeekbar();
            RequireDataCalculation(ReloadVariant.PerShot);
        }

        public void OnMapItemOverriden(Action onComplete = null)
        {
            RequireDataCalculation(ReloadVariant.PerShot, false, onComplete);
        }

        public void OnMapCursorChanged(MapShot item)
        {
            // Cursor-driven rebuilds apply only to horizontal grids on the visible page. The item
            // is stored before Set, so the worker sees the newest item when it wakes. Several
            // changes made before it wakes collapse into one rebuild.
            if (MainApplication.CurrentMap.Config.GridType != ConfigMapGrid.Horizontal)
                return;
            
            if (Owner.CurrentItem != PageContentType.Volume)
                return;

            _mapCursorItem = item;
            _mapCursorSync.Set();
        }

        public void OnMapAreaChanged()
        {
            EnsureSeekbar();
            RequireDataCalculation(ReloadVariant.PerShot);
        }

        public void OnThresholdChanged(float value)
        {
            if (Owner.CurrentItem != PageContentType.Volume)
                return;
            
            _plot.QueueEvent(() =>
            {
                if (MainApplication.Config3D.VolumeType == ConfigVolumeType.MarchingCubes)
                    _plot.GenerateIsoSurface();
                _plot.Render();
            });
        }

        public void OnTypeChanged(ConfigVolumeType type)
        {
            // For maps, Total keeps the store and only regenerates and renders it. For scans, it
            // reuses the cached reconstruction when one exists.
            RequireDataCalculation(ReloadVariant.Total);
        }

        public void OnIsoLevelChanged(float value)
        {
            // Unlike the gain and threshold handlers, this runs whichever page is current.
            _plot.QueueEvent(() =>
            {
                if (MainApplication.Config3D.VolumeType == ConfigVolumeType.MarchingCubes)
                    _plot.GenerateIsoSurface();
                _plot.Render();
            });
        }

        public void OnMipQualityChanged(ConfigMipQuality quality)
        {
            OnRenderParamChanged();
        }

        public void OnEmulateData(bool allowed)
        {
            _shotBtn.Visibility = allowed 
                ? ViewStates.Visible 
                : ViewStates.Gone;
        }

        public void OnMatrixRenderChanged(ConfigRenderMode2D mode)
        {
            EnsureSeekbar();
            OnRenderParamChanged();
        }

        public void OnSeekbarValueChanged(int min, int max)
        {
            EnsureSeekbar();
            OnRenderParamChanged();
        }

        #endregion

        #region Device

        public void EnableDoButton(bool enabled)
        {
            _shotBtn.Enabled = enabled;
        }

        #endregion

        #region Shot

        /// <summary>
        /// _processing drops DoShot calls made while an earlier shot is still running; it is
        /// cleared on the UI thread after the loading indicator is hidden. _shotLock serialises
        /// every ShotOnMap call from DoShot, Refresh and the cursor worker.
        /// </summary>
        private bool _processing;
        private readonly object _shotLock = new object();
        
        public void DoShot(Action onComplete = null)
        {
            if (_processing)
                return;
            
            _processing = true;

            var activity = Activity as MainActivity;
            // The work runs on a thread-pool thread because the shot methods block while waiting
            // on the plot's queued events. UI changes are posted back with RunOnUiThread.
            ThreadPool.QueueUserWorkItem(a =>
            {
                activity.RunOnUiThread(() =>
                {
                    activity.ShowLoading(activity.GetString(Resource.String.da_shot));
                });

                // In Bscan and Crack a shot is a per-shot reload of the current scan. In Map it
                // reconstructs only the item under the cursor and adds it to the kept store.
                switch (AppSettings.Mode)
                {
                    case ModeOption.Bscan:
                    case ModeOption.Crack:
                        ShotOnBscan(ReloadVariant.PerShot, onComplete: onComplete);
                        break;
                    case ModeOption.Map:
                        lock (_shotLock) ShotOnMap(singleShot: true, onComplete: onComplete);
                        break;
                    default:
                        // onComplete runs on the worker thread, before the loading indicator is
                        // hidden.
                        onComplete?.Invoke();
                        break;
                }

                activity.RunOnUiThread(() =>
                {
                    activity.HideLoading();
                    _processing = false;
                });
            });
        }
        
        /// <summary>
        /// Refresh has no _processing guard, so several refreshes can run at once; map refreshes
        /// still wait on _shotLock.
        /// </summary>
        public void Refresh(ReloadVariant reload = ReloadVariant.No, bool updateSize = false, Action onComplete = null)
        {
            var activity = Activity as MainActivity;
            ThreadPool.QueueUserWorkItem(a =>
            {
                activity.RunOnUiThread(() =>
                {
                    activity.ShowLoading(activity.GetString(Resource.String.da_reload));
                });

                switch (AppSettings.Mode)
                {
                    case ModeOption.Bscan:
                    case ModeOption.Crack:
                        ShotOnBscan(reload, updateSize, onComplete);
                        break;
                    case ModeOption.Map:
                        lock (_shotLock) ShotOnMap(reload, updateSize, onComplete: onComplete);
                        break;
                    default:
                        onComplete?.Invoke();
                        break;
                }

                activity.RunOnUiThread(() =>
                {
                    activity.HideLoading();
                });
            }); 
        }
        
        /// <summary>
        /// Rebuilds the volume from the current crack or B-scan. It sets the sizes, gets the
        /// reconstructed data from the cache or by reconstructing, adds it at offset zero and
        /// renders. Each plot step is queued and awaited through sync, so the caller blocks until
        /// the step completes.
        /// </summary>
        private void ShotOnBscan(ReloadVariant reload = ReloadVariant.No, bool updateSize = false, Action onComplete = null)
        {
            var activity = Activity as MainActivity;
            var sync = new ManualResetEvent(false);
            
            var bscan = AppSettings.Mode == ModeOption.Crack 
                ? MainApplication.CurrentCrack 
                : MainApplication.CurrentBscan;
            var config = bscan.Config;
            var pixelSize = bscan.SizeInPx;
            var unitSize = bscan.SizeInMm;
            
            _size = new Vector3(unitSize);
            // The step size is the extent divided by the voxel count on each axis. For example,
            // 200 mm over 100 px gives a 2 mm step.
            _stepSize = new Vector3(unitSize.X / pixelSize.X, unitSize.Y / pixelSize.Y, 
                    unitSize.Z / pixelSize.Z);
            _plot.QueueEvent(() => { _plot.SetVolumeSizes(pixelSize, unitSize); }, () => { sync.Set(); });
            // Waiting here makes sure the plot has its new sizes before any render or data load.
            // Reset re-arms the same event for the next step.
            sync.WaitOne();
            sync.Reset();
            
            // With updateSize the resized volume renders at once. The early-exit paths below then
            // skip their own render, so the plot is not rendered twice.
            if (updateSize)
            {
                _plot.Render();
            }

            activity.RunOnUiThread(UpdateSizeText);
            
            // The scan's stored velocity and delay are copied into config before reconstruction
            // and copied back afterwards. Whatever the reconstruction leaves in config is
            // therefore kept on the scan.
            config.ComputedMaterialSpeed = bscan.Velocity;
            config.ComputedTractDelay = bscan.Delay;

            float[] shot = null;
            // Any reload other than No reuses the cached reconstruction if there is one. Otherwise
            // raw and measured data are needed and get reconstructed.
            if (reload != ReloadVariant.No && bscan.ReconstructedData != null)
            {
                shot = bscan.ReconstructedData;
                _plot.QueueEvent(() => { _plot.LoadReconstructedData(bscan.ReconstructedData); }, () => { sync.Set(); });
            }
            else
            {
                // Without raw or measured data there is nothing new to add, so the current plot is
                // rendered and the call completes.
                if (bscan.RawData == null || bscan.MeasureData == null)
                {
                    if (!updateSize)
                    {
                        _plot.Render();
                    }

                    onComplete?.Invoke();
                    return;
                }

                // shot is assigned inside the queued action and read only after WaitOne. The
                // completion callback therefore orders the read after the write.
                _plot.QueueEvent(() =>
                {
                    shot = _plot.Reconstruct(bscan.MeasureData, bscan.RawData, config);
                }, () => { sync.Set(); });
                    
            }
            sync.WaitOne();
            sync.Reset();
            
            // A null result from Reconstruct ends the call without adding any data.
            if (shot == null)
            {
                if (!updateSize)
                {
                    _plot.Render();
                }

                onComplete?.Invoke();
                return;
            }

            // A B-scan fills the volume from its origin, so both store offsets are zero.
            _plot.SetStoreOffsets(0, 0);
            _plot.QueueEvent(() =>
            {
                _plot.AddData(0, 0, false);
                if (MainApplication.Config3D.VolumeType == ConfigVolumeType.MarchingCubes)
                    _plot.GenerateIsoSurface();
            }, () =>
            {
                sync.Set();
            });
            sync.WaitOne();
            sync.Reset();

            _plot.Render();

            // Caching the result lets a later reload of any variant but No skip reconstruction.
            bscan.ReconstructedData = shot;
            bscan.Velocity = config.ComputedMaterialSpeed;
            bscan.Delay = config.ComputedTractDelay;

            onComplete?.Invoke();
        }

        /// <summary>
        /// Rebuilds the map volume for the selected area in one of three ways. With singleShot,
        /// only the cursor item is reconstructed and added to the kept store. With Total, the store
        /// is kept and only redrawn. Otherwise the store is cleared and each cell in the area is
        /// loaded or reconstructed and added at its offset. OnDone then sets the store offsets,
        /// regenerates the iso surface for marching cubes and renders.
        /// </summary>
        private void ShotOnMap(ReloadVariant reload = ReloadVariant.No, bool updateSize = false, bool singleShot = false, Action onComplete = null)
        {
            var activity = (Android.App.Activity) Context;
            var sync = new ManualResetEvent(false);

            var map = MainApplication.CurrentMap;
            var config = map.Config;
            var area = map.SelectedDataArea;
            float stepX = config.StepXPixels;
            float stepY = config.StepYPixels;
            var pixelSize = map.AreaSizeInPx(area);
            var unitSize = map.AreaSizeInMm(area);
            
            _size = new Vector3(unitSize);
            _stepSize = new Vector3(unitSize.X / pixelSize.X, unitSize.Y / pixelSize.Y, 
                    unitSize.Z / pixelSize.Z);
            _plot.QueueEvent(() => { _plot.SetVolumeSizes(pixelSize, unitSize); }, () => { sync.Set(); });
            sync.WaitOne();
            sync.Reset();
            
            if (updateSize && !singleShot)
            {
                _plot.Render();
            }

            activity.RunOnUiThread(UpdateSizeText);
            
            // An empty area ends a full rebuild after a render. A single shot carries on because
            // it looks up its own item.
            if (!singleShot && !map.HasItemsInArea(area))
            {
                if (!updateSize)
                {
                    _plot.Render();
                }

                onComplete?.Invoke();
                return;
            }
            
            // Full rebuilds start from an empty store; Total and single shots keep what is already
            // there.
            if (!singleShot && reload != ReloadVariant.Total)
            {
                _plot.QueueEvent(() =>
                {
                    _plot.ClearStore();
                }, () => { sync.Set(); });
                sync.WaitOne();
                sync.Reset();
            }

            if (singleShot)
            {
                // Uses the item under the cursor, or the only item when the map has exactly one.
                // Reconstruction uses the map's current measured and raw data.
                var item = map.GetItem(map.CursorX, map.CursorY) ??
                           (map.Items.Count == 1 ? map.Items.Values.FirstOrDefault() : default);
                if (item == null || map.MeasureData == null || map.RawData == null)
                {
                    onComplete?.Invoke();
                    return;
                }
                
                config.ComputedMaterialSpeed = item.Velocity;
                config.ComputedTractDelay = item.Delay;

                float[] shot = null;
                
                _plot.QueueEvent(() =>
                {
                    shot = _plot.Reconstruct(map.MeasureData, map.RawData, config);
                }, () => { sync.Set(); });
                sync.WaitOne();
                sync.Reset();
                
                DoAddShot(shot);

                // The store is marked to keep its data even when reconstruction returned null. The
                // result and the item's velocity and delay are saved whatever happens next, but
                // data is added at the cursor cell only when the item lies inside the selected
                // area, bounds inclusive.
                void DoAddShot(float[] sampleData)
                {
                    _plot.MarkStoreKeepData();
                    if (sampleData == null)
                        return;
                    
                    map.ReconstructedData = sampleData;
                    item.Velocity = config.ComputedMaterialSpeed;
                    item.Delay = config.ComputedTractDelay;

                    if (item.X < area.Left || item.X > area.Right)
                        return;
                    if (item.Y < area.Top || item.Y > area.Bottom)
                        return;

                    DoAdd(map.CursorX, map.CursorY);
                }
            }
            else if (reload == ReloadVariant.Total)
            {
                _plot.MarkStoreKeepData();
            }
            else
            {
                // needReload is passed to GetSampleData, which reads it to choose between stored
                // reconstructions and raw data.
                bool needReload = reload != ReloadVariant.No;

                // Walks the area row by row, with both bounds inclusive. Cells with no item or no
                // usable data are skipped.
                for (var y = area.Top; y <= area.Bottom; ++y)
                {
                    for (var x = area.Left; x <= area.Right; ++x)
                    {
                        float[] sampleData = GetSampleData(x, y, ref needReload);
                        if (sampleData == null)
                            continue;
                        DoAdd(x, y);
                    }
                }
            }
            
            OnDone();

            onComplete?.Invoke();

            // When a reload is requested and reconstructed data is saved, the stored
            // reconstruction is fetched; otherwise measured and raw data are fetched and
            // reconstructed. In the first case measured and raw data stay null, so a cell without
            // a stored reconstruction yields null and is skipped.
            float[] GetSampleData(int x, int y, ref bool needReload)
            {
                float[] rawData = null;
                float[] measureData = null;
                float[] reconstructedData = null;
                
                var item = needReload && AppSettings.SaveReconstructedData
                    ? map.GetItem(x, y, out reconstructedData)
                    : map.GetItem(x, y, out measureData, out rawData);
                if (item == null)
                    return null;

                // Each cell's item supplies its own velocity and delay to the reconstruction.
                config.ComputedMaterialSpeed = item.Velocity;
                config.ComputedTractDelay = item.Delay;

                float[] sampleData = null;

                if (needReload && reconstructedData != null)
                {
                    sampleData = reconstructedData;
                    _plot.QueueEvent(() => { _plot.LoadReconstructedData(sampleData); }, () => { sync.Set(); });
                    sync.WaitOne();
                    sync.Reset();
                }
                else if (rawData != null && measureData != null)
                {
                    _plot.QueueEvent(() =>
                    {
                        sampleData = _plot.Reconstruct(measureData, rawData, config);
                    }, () => { sync.Set(); });
                    sync.WaitOne();
                    sync.Reset();
                }
                
                return sampleData;
            }
            
            // The offset is (index − 1) × the pixel step, so the cell at index 1 gets offset 0.
            // For example, x = 3 with stepX = 12.5 gives xOffset 25. Horizontal grids offset along
            // x, vertical grids along z and multi grids along both. The last AddData argument is
            // true for every grid type except horizontal.
            void DoAdd(int x, int y)
            {
                int xOffset = 0, zOffset = 0;

                if (config.GridType == ConfigMapGrid.Horizontal || config.GridType == ConfigMapGrid.Multi)
                    xOffset = (int) ((x - 1) * stepX);
                if (config.GridType == ConfigMapGrid.Vertical || config.GridType == ConfigMapGrid.Multi)
                    zOffset = (int) ((y - 1) * stepY);
                
                _plot.QueueEvent(() => { _plot.AddData(xOffset, zOffset, config.GridType != ConfigMapGrid.Horizontal); }, () => { sync.Set(); });
                sync.WaitOne();
                sync.Reset();
            }

            // The store offsets are those of the area's top-left cell, computed as in DoAdd. For
            // example, area.Left = 4 with stepX = 10 gives xOffset 30. The render runs only after
            // the queued iso-surface step has completed.
            void OnDone()
            {
                int xOffset = 0, yOffset = 0;

                if (config.GridType == ConfigMapGrid.Horizontal || config.GridType == ConfigMapGrid.Multi)
                    xOffset = (int) ((area.Left - 1) * stepX);
                if (config.GridType == ConfigMapGrid.Vertical || config.GridType == ConfigMapGrid.Multi)
                    yOffset = (int) ((area.Top - 1) * stepY);

                _plot.SetStoreOffsets(xOffset, yOffset);
                _plot.QueueEvent(() =>
                {
                    if (MainApplication.Config3D.VolumeType == ConfigVolumeType.MarchingCubes)
                    {
                        _plot.GenerateIsoSurface();
                    }
                }, () =>
                {
                    sync.Set();
                });
                sync.WaitOne();
                sync.Reset();

                _plot.Render();
            }

        }

        /// <summary>
        /// When the volume page is hidden, this only invokes onComplete. For marching cubes it
        /// first refreshes as MIP with the requested reload, then switches back and refreshes with
        /// Total. For maps that second pass keeps the filled store; for scans it reuses the cached
        /// reconstruction. Only the second pass gets updateSize and onComplete.
        /// </summary>
        private void RequireDataCalculation(ReloadVariant reload = ReloadVariant.No,
            bool updateSize = false, Action onComplete = null)
        {
            if (Owner.CurrentItem == PageContentType.Volume)
            {
                if (MainApplication.Config3D.VolumeType == ConfigVolumeType.MarchingCubes)
                {
                    // The shared setting is changed on Config3D itself, so anything that reads it
                    // during the first pass sees MIP.
                    MainApplication.Config3D.VolumeType = ConfigVolumeType.MIP;
                    Refresh(reload, false, () =>
                    {
                        MainApplication.Config3D.VolumeType = ConfigVolumeType.MarchingCubes;
                        Refresh(ReloadVariant.Total, updateSize, onComplete);
                    });
                    return;
                }

                Refresh(reload, updateSize, onComplete);
            }
            else
                onComplete?.Invoke();
        }

        #endregion

        /// <summary>
        /// The bar's Y item shows the volume's Z extent and its Z item shows the Y extent, for
        /// sizes and steps alike. Each value is converted to the current measure unit first.
        /// </summary>
        private void UpdateSizeText()
        {
            var unit = CoreLibrary.AppSettings.Unit;

            _xBarItem.Value = CoreLibrary.Utils.MathHelper.ToMeasureValue(_size.X, unit);
            _xBarItem.RefreshValue();
            _yBarItem.Value = CoreLibrary.Utils.MathHelper.ToMeasureValue(_size.Z, unit);
            _yBarItem.RefreshValue();
            _zBarItem.Value = CoreLibrary.Utils.MathHelper.ToMeasureValue(_size.Y, unit);
            _zBarItem.RefreshValue();

            _xStepBarItem.Value = CoreLibrary.Utils.MathHelper.ToMeasureValue(_stepSize.X, unit);
            _xStepBarItem.RefreshValue();
            _yStepBarItem.Value = CoreLibrary.Utils.MathHelper.ToMeasureValue(_stepSize.Z, unit);
            _yStepBarItem.RefreshValue();
            _zStepBarItem.Value = CoreLibrary.Utils.MathHelper.ToMeasureValue(_stepSize.Y, unit);
            _zStepBarItem.RefreshValue();
        }

        /// <summary>
        /// The handler is detached while GuiHelper adjusts the seekbar, so programmatic changes are
        /// not reported through OnRangeChanged. Removing it before adding it also keeps it to one
        /// subscription.
        /// </summary>
        private void EnsureSeekbar()
        {
            _seekbar.ValueChanged -= SeekbarOnValueChanged;
            GuiHelper.EnsureSeekbar(_seekbar, ConfigProjectionView.Volume);
            _seekbar.ValueChanged += SeekbarOnValueChanged;
        }

        /// <summary>
        /// Hides the loading indicator shown when the page was entered, then runs a per-shot
        /// recompute with a size update.
        /// </summary>
        private void PlotOnLoaded()
        {
            var activity = Activity as MainActivity;
            
            activity.RunOnUiThread(() =>
            {
                activity.HideLoading();
            });
            
            RequireDataCalculation(ReloadVariant.PerShot, true);
        }
        
        private void SeekbarOnValueChanged(double min, double max)
        {
            // The seekbar range arrives as doubles and is truncated to ints.
            Activity.ConfigManager.OnRangeChanged((int) min, (int) max);
        }

        private BackgroundWorker _mapCursorWorker;
        private bool _mapCursorRunRequested;

        /// <summary>
        /// Restarts the worker if the page asked for it again while a cancelled run was still
        /// finishing, since RunWorkerAsync cannot be called on a busy worker.
        /// </summary>
        private void MapCursorWorkerOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_mapCursorRunRequested && !_mapCursorWorker.IsBusy)
                _mapCursorWorker.RunWorkerAsync();
        }
        
        private MapShot _mapCursorItem;
        /// <summary>
        /// Loops until cancelled, waking at least once a second to check CancellationPending. A
        /// signal received outside Map mode is dropped, and a null cursor item clears the plot on
        /// the UI thread. Otherwise the map volume is rebuilt per shot under _shotLock while a
        /// loading indicator shows.
        /// </summary>
        private void MapCursorWorkerOnDoWork(object sender, DoWorkEventArgs e)
        {
            var activity = Activity as MainActivity;
            while (!_mapCursorWorker.CancellationPending)
            {
                if (!_mapCursorSync.WaitOne(1000))
                    continue;
                
                // Resetting right after waking means a cursor change that arrives during the
                // rebuild triggers one more rebuild afterwards.
                _mapCursorSync.Reset();
                    
                if (AppSettings.Mode != ModeOption.Map)
                    continue;

                if (_mapCursorItem == null)
                {
                    activity.RunOnUiThread(() =>
                    {
                        _plot.Clear();
                    });
                    continue;
                }
                
                activity.RunOnUiThread(() =>
                {
                    activity.ShowLoading(activity.GetString(Resource.String.da_shot));
                });
                    
                lock (_shotLock) ShotOnMap(ReloadVariant.PerShot);

                activity.RunOnUiThread(() =>
                {
                    activity.HideLoading();
                });
            }
        }

        /// <summary>
        /// Starts a measurement using the stored fake data. In B-scan and crack modes the
        /// measurement mode is read from the global configuration, in map mode from the current
        /// one. Matrix mode supplies the matrix fake data as the second data set.
        /// </summary>
        private void ShotBtnOnClick(object sender, EventArgs e)
        {
            var config = AppSettings.Mode == ModeOption.Bscan || AppSettings.Mode == ModeOption.Crack 
                ? MainApplication.GlobalConfig 
                : MainApplication.CurrentConfig;
            
            Activity.ConnectionManager.DoMeasure(
                MainApplication.ArrayFakeData,
                config.MeasurementMode == ConfigMeasurementMode.Matrix
                    ? MainApplication.MatrixFakeData
                    : MainApplication.ArrayFakeData,
                "");
        }
    }
}
