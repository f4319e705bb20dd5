/*
 * Runs the B-scan page: it owns the BscanView plot, a row of top-bar readouts (amplitude, X, Z,
 * analog gain, color gain, velocity) and a test-shot button. Settings and data changes arrive as
 * On… callbacks that update the readouts and pass a BscanRefreshMode to the plot, and plot events
 * flow back to refresh the readouts. Shots and map loads run on pool threads or a BackgroundWorker
 * and marshal UI work back through RunOnUiThread. In map mode, cursor moves are handed to a worker
 * loop through _mapCursorItem and a ManualResetEvent. That loop runs only while this page is the
 * current one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using CoreLibrary;
using Jalbetor.Classes;
using Jalbetor.Ogl.Compute;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Plots;
using Jalbetor.UI.Sidebars;
using CoreLibrary.Utils;
using Jalbetor.Utils;
using AppSettings = CoreLibrary.AppSettings;
using BackgroundWorker = System.ComponentModel.BackgroundWorker;

namespace Jalbetor.UI.Pages
{
	public class BscanPage : APage, ILogPage
	{
		private BscanView _plot;
		private LinearLayout _topBarView;
		private FloatingActionButton _shotBtn;
		private TopBarItem _amplitudeBarItem;
		private TopBarItem _xBarItem;
		private TopBarItem _zBarItem;
		private TopBarItem _analogGainBarItem;
		private TopBarItem _colorGainBarItem;
		private TopBarItem _velocityBarItem;

		/// <summary>
		/// Set while a shot is running so that DoShot ignores new requests until the completion
		/// callback clears it.
		/// </summary>
		private bool _processing;
		private MapShot _currentMapShot;
		/// <summary>
		/// Set when a shot completes and cleared by the next cursor-amplitude event, so at most one
		/// amplitude point is recorded per shot.
		/// </summary>
		private bool _amplitudeCanBeAdded;

		/// <summary>
		/// Background loop that reloads map shots after a cursor change; it may be replaced in
		/// StartMapCursorWorker, so always read the field rather than keep a copy.
		/// </summary>
		private BackgroundWorker _mapCursorWorker;
		/// <summary>
		/// Latest cursor item handed from the UI thread to the worker; a null value makes the
		/// worker clear the plot.
		/// </summary>
		private MapShot _mapCursorItem;
		/// <summary>
		/// Signalled by OnMapCursorChanged to wake the worker; the worker resets it manually, so
		/// several quick cursor moves collapse into one reload.
		/// </summary>
		private readonly ManualResetEvent _mapCursorSync = new ManualResetEvent(false);

		public BscanPage(Context context) : base(context)
		{
			InitLayout();
			InitParams();
		}

		private void InitLayout()
		{
			Inflate(Context, Resource.Layout.BscanPage, this);

			// The worker must support cancellation because page switches and activity pause stop
			// it with CancelAsync.
			_mapCursorWorker = new BackgroundWorker
			{
				WorkerReportsProgress = false,
				WorkerSupportsCancellation = true
			};
			_mapCursorWorker.DoWork += MapCursorWorkerOnDoWork;

			_plot = FindViewById<BscanView>(Resource.Id.plot);
			_shotBtn = FindViewById<FloatingActionButton>(Resource.Id.shotBtn);

			_topBarView = new LinearLayout(Context)
			{
				Orientation = Orientation.Horizontal,
				ShowDividers = ShowDividers.Middle
			};
			_topBarView.SetDividerDrawable(Context.GetDrawable(Resource.Drawable.divider));

			// Each item gets zero width and a weight, so the six items share the bar's width in
			// proportion (weights add up to 5.95). A height of -1 is MATCH_PARENT.
			_amplitudeBarItem = new TopBarItem(Context)
			{
				LayoutParameters = new LinearLayout.LayoutParams(0, -1)
				{
					Weight = 1f
				},
				TitleLabel = Context.GetText(Resource.String.label_amplitude),
				UnitLabel = Context.GetText(Resource.String.label_decibel)
			};
			_amplitudeBarItem.SetValue(0, 0);

			_xBarItem = new TopBarItem(Context)
			{
				LayoutParameters = new LinearLayout.LayoutParams(0, -1)
				{
					Weight = 0.9f
				},
				TitleLabel = Context.GetText(Resource.String.label_x),
				UnitLabel = "mm"
			};
			_xBarItem.SetValue(0, 0);

			_zBarItem = new TopBarItem(Context)
			{
				LayoutParameters = new LinearLayout.LayoutParams(0, -1)
				{
					Weight = 0.8f
				},
				TitleLabel = Context.GetText(Resource.String.label_z),
				UnitLabel = "mm"
			};
			_zBarItem.SetValue(0, 0);

			_analogGainBarItem = new TopBarItem(Context)
			{
				LayoutParameters = new LinearLayout.LayoutParams(0, -1)
				{
					Weight = 1.1f
				},
				TitleLabel = Context.GetText(Resource.String.label_analog_gain),
				UnitLabel = Context.GetText(Resource.String.label_decibel)
			};
			_analogGainBarItem.SetValue(0, 0);

			_colorGainBarItem = new TopBarItem(Context)
			{
				LayoutParameters = new LinearLayout.LayoutParams(0, -1)
				{
					Weight = 1f
				},
				TitleLabel = Context.GetText(Resource.String.label_color_gain),
				UnitLabel = Context.GetText(Resource.String.label_decibel)
			};
			_colorGainBarItem.SetValue(0, 0);

			_velocityBarItem = new TopBarItem(Context)
			{
				LayoutParameters = new LinearLayout.LayoutParams(0, -1)
				{
					Weight = 1.15f
				},
				TitleLabel = Context.GetText(Resource.String.label_velocity),
				ShowLabelOnZero = true,
				ZeroLabel = "----",
				UnitLabel = "m/s"
			};
			_velocityBarItem.SetValue(0, 0);

			// Items are added in display order from left to right.
			_topBarView.AddView(_amplitudeBarItem);
			_topBarView.AddView(_xBarItem);
			_topBarView.AddView(_zBarItem);
			_topBarView.AddView(_analogGainBarItem);
			_topBarView.AddView(_colorGainBarItem);
			_topBarView.AddView(_velocityBarItem);
		}

		private void InitParams()
		{
			// The A-scan size must be set before Create, because Create is the step that uses the
			// plot parameters.
			_plot.AscanSize = Resources.GetDimensionPixelSize(Resource.Dimension.ascanSize);
			_plot.Create();
			_plot.OnPause(); // ставим флаг пейджера в неактивное состояние

			_plot.Loaded += PlotOnLoaded;
			_plot.CursorChanged += PlotOnCursorChanged;
			_plot.CursorAmplitudeFound += PlotOnCursorAmplitudeFound;
			_plot.DataReady += PlotOnDataReady;
			_plot.DataCleared += PlotOnDataCleared;
			_plot.RangeChanged += PlotOnRangeChanged;

			_shotBtn.Click += ShotBtnOnClick;

			// Fills the readouts from the current config and unit once the plot exists, because
			// the Update… helpers read cursor and amplitude values from the plot.
			OnEmulateData(MainApplication.ConfigUI.EmulateData);
			ApplyConfigText(MainApplication.CurrentConfig);
			UpdateAmplitudeText();
			OnMeasureUnitChanged(AppSettings.Unit);
		}

		public override View TopBarContent => _topBarView;

		/// <summary>
		/// Debug timings come from the plot for the current measurement mode.
		/// </summary>
		public Dictionary<string, long> DebugLog => _plot.GetDebugLog(MainApplication.CurrentConfig.MeasurementMode);

		/*
		 * Callbacks
		 */
		public override void OnPageSelected(PageContentType key)
		{
			// The current map shot is refreshed on every page switch, not only for this page, so
			// the velocity readout stays correct when the user comes back.
			var measureMap = MainApplication.CurrentMap;
			_currentMapShot = measureMap.GetItem(measureMap.CursorX, measureMap.CursorY);
			if (key == PageContentType.Bscan)
			{
				_plot.OnResume();
				Activity.ShowLoading(Activity.GetString(Resource.String.label_changing_tab));

				_mapCursorSync.Reset();
				// RunWorkerAsync throws while the worker is busy, so an already running loop is
				// reused unless it is being cancelled.
				StartMapCursorWorker();
			}
			else
			{
				// Leaving the page pauses the plot and asks the worker loop to end; the loop stops
				// within about one second, at its next wait timeout.
				_plot.OnPause();
				if (_mapCursorWorker.IsBusy)
				{
					_mapCursorWorker.CancelAsync();
				}
			}
		}

		public override void OnActivityResume()
		{
			// After a resume, the worker restarts only if this page is the visible one.
			if (Owner.CurrentItem == PageContentType.Bscan)
			{
				_plot.OnResume();
				Activity.ShowLoading(Activity.GetString(Resource.String.label_changing_tab));

				// Clears any signal left from before the pause so that the new loop does not
				// reload for an old cursor move.
				_mapCursorSync.Reset();
				StartMapCursorWorker();
			}
		}

		/// <summary>
		/// RunWorkerAsync cannot be called on a worker that is still busy. If the old loop is still
		/// cancelling, a fresh worker replaces it and the old one finishes on its own.
		/// </summary>
		private void StartMapCursorWorker()
		{
			if (_mapCursorWorker.IsBusy)
			{
				if (!_mapCursorWorker.CancellationPending)
					return;
				_mapCursorWorker = new BackgroundWorker
				{
					WorkerReportsProgress = false,
					WorkerSupportsCancellation = true
				};
				_mapCursorWorker.DoWork += MapCursorWorkerOnDoWork;
			}
			_mapCursorWorker.RunWorkerAsync();
		}

		public override void OnActivityPause()
		{
			_plot.OnPause();
			if (_mapCursorWorker.IsBusy)
			{
				_mapCursorWorker.CancelAsync();
			}
		}

		public override void OnActivityStop()
		{
			// Saves the global reconstruction config into settings when the activity stops.
			Jalbetor.Utils.AppSettings.ReconstructionConfig = MainApplication.GlobalConfig;
		}

		public override void OnMeasureUnitChanged(MeasureUnit unit)
		{
			switch (unit)
			{
				// Inch distances get one decimal place and millimetres none, because an inch is a
				// much larger step.
				case MeasureUnit.Inch:
					_velocityBarItem.UnitLabel = Context.GetText(Resource.String.dimen_velocity_inch);
					_xBarItem.Decimals = _zBarItem.Decimals = 1;
					_xBarItem.UnitLabel = _zBarItem.UnitLabel = Context.GetText(Resource.String.dimen_distance_inch);
					break;
				
				case MeasureUnit.Mm:
					_velocityBarItem.UnitLabel = Context.GetText(Resource.String.dimen_velocity_metric);
					_xBarItem.Decimals = _zBarItem.Decimals = 0;
					_xBarItem.UnitLabel = _zBarItem.UnitLabel = Context.GetText(Resource.String.dimen_distance_metric);
					break;
			}

            // Readouts are recomputed in the new unit, and then the plot redraws its own
            // unit-dependent content.
            UpdateCursorsText();
            UpdateVelocityText();
            _plot.Refresh(BscanRefreshMode.UnitChanged);
        }

		/// <summary>
		/// Every path ends by calling onComplete exactly once: directly, after a map reload, or
		/// after the B-scan shot finishes.
		/// </summary>
		public void OnModeChanged(ModeOption mode, bool pageChanged, Action onComplete = null)
		{
			switch (mode)
			{
				case ModeOption.Bscan:
				case ModeOption.Crack:
				case ModeOption.Map:
					var config = MainApplication.CurrentConfig;
					ApplyConfigText(config);
					_plot.EnsureSeekbar();

					// The surface is reallocated in place only when this page is visible and the
					// mode changed while the page stayed the same; otherwise the plot is just
					// cleared and redrawn when shown.
					var reallocated = Owner.CurrentItem == PageContentType.Bscan && !pageChanged;
					if (reallocated)
					{
						_plot.ReallocateSurface();
					}
					else
					{
						_plot.Clear();
					}

					_plot.Refresh(BscanRefreshMode.ConfigUpdate);

					if (reallocated)
					{
						// Offline data is recomputed only after a reallocation, so a hidden page
						// does not load data it is not showing.
						if (mode == ModeOption.Map && MainApplication.CurrentMap.Config.OfflineMode)
						{
							// подгружаем шоты из карты
							ReloadMapShots(onComplete);
						}
						else if ((mode == ModeOption.Bscan && MainApplication.CurrentBscan.Config.OfflineMode) 
							|| (mode == ModeOption.Crack && MainApplication.CurrentCrack.Config.OfflineMode))
						{
							// выполняем расчет по скану
							_plot.ShotOnBscan(true, onComplete);
						}
						else
						{
							onComplete?.Invoke();
						}
					}
					else
					{
						onComplete?.Invoke();
					}
					break;

				default:
					onComplete?.Invoke();
					break;
			}
		}

		public void OnMapChanged(Action onComplete = null)
		{
			var config = MainApplication.CurrentMap.Config;
			ApplyConfigText(config);
			_plot.EnsureSeekbar();
			_plot.Refresh(BscanRefreshMode.ConfigUpdate);

			// The map config is applied first so that the plot is refreshed before the shots are
			// reloaded.
			RequireMapCalculation(onComplete);
		}

		public void OnBscanChanged(Action onComplete = null)
		{
			var bscan = MainApplication.CurrentBscan;
			var config = bscan.Config;
			ApplyConfigText(config);
			_plot.EnsureSeekbar();
			_plot.Refresh(BscanRefreshMode.ConfigUpdate);

			var context = Activity;
			if (Owner.CurrentItem == PageContentType.Bscan)
			{
				// Without both raw and measured data there is nothing to recompute, so the plot is
				// cleared instead.
				if (bscan.RawData != null && bscan.MeasureData != null)
				{
					_plot.ShotOnBscan(true, () =>
					{
						onComplete?.Invoke();
						// The shot callback may run off the UI thread, so hiding the loader is
						// posted to the UI thread; the else branch already runs on the caller's
						// thread.
						context.RunOnUiThread(() => context.HideLoading());
					});
				}
				else
				{
					_plot.Clear();
					onComplete?.Invoke();
					context.HideLoading();
				}
			}
			else
			{
				onComplete?.Invoke();
			}
		}

		public void OnCrackChanged(Action onComplete = null)
		{
			var crack = MainApplication.CurrentCrack;
			var config = crack.Config;
			ApplyConfigText(config);
			_plot.EnsureSeekbar();
			_plot.Refresh(BscanRefreshMode.ConfigUpdate);

			var context = Activity;
			// Follows the same flow as OnBscanChanged, applied to the current crack measurement.
			if (Owner.CurrentItem == PageContentType.Bscan)
			{
				if (crack.RawData != null && crack.MeasureData != null)
				{
					_plot.ShotOnBscan(true, () =>
					{
						onComplete?.Invoke();
						context.RunOnUiThread(() => context.HideLoading());
					});
				}
				else
				{
					_plot.Clear();
					onComplete?.Invoke();
					context.HideLoading();
				}
			}
			else
			{
				onComplete?.Invoke();
			}
		}

		public void OnMeasurementModeChanged(ConfigMeasurementMode mode)
		{
			_plot.EnsureSeekbar();
			_plot.Refresh(BscanRefreshMode.MeasureModeChanged);
		}

		public void OnProjectionChanged(ConfigProjectionView value)
		{
			_plot.EnsureSeekbar();
			if (value == ConfigProjectionView.Volume)
				return;

			UpdateAxisLabels(value);
			_plot.Refresh(BscanRefreshMode.ProjectionChanged);
		}

		public void OnSoftwareGainChanged(int value)
		{
			_colorGainBarItem.Value = value;
			_colorGainBarItem.RefreshValue();
			// While another page is shown, the plot is cleared instead of redrawn, and the
			// amplitude readout keeps its old value.
			if (Owner.CurrentItem != PageContentType.Bscan)
			{
				_plot.Clear();
				return;
			}
			_plot.Refresh(BscanRefreshMode.RenderParamUpdate);
			UpdateAmplitudeText();
		}

		/// <summary>
		/// The plot is refreshed before the analog-gain readout is updated.
		/// </summary>
		public void OnHardwareGainChanged(int value)
		{
			OnHardwareParamChanged();
			_analogGainBarItem.Value = value;
			_analogGainBarItem.RefreshValue();
		}

		/// <summary>
		/// The seekbar is always updated, but the reconstruction refresh runs only when this page
		/// is visible.
		/// </summary>
		public void OnReconstructionStepChanged()
		{
			_plot.EnsureSeekbar();
			if (Owner.CurrentItem != PageContentType.Bscan) return;
			OnReconstructorParamChanged();
		}

		/*
		 * Каллбеки конфигурации
		 */
		public void OnHardwareParamChanged()
		{
			_plot.Refresh(BscanRefreshMode.HardwareParamUpdate);
		}

		public void OnReconstructorParamChanged()
		{
			_plot.Refresh(BscanRefreshMode.ReconstructParamUpdate);
		}

		public void OnFitChanged()
		{
			_plot.Refresh(BscanRefreshMode.FitChanged);
		}

		public void OnVelocityValueChanged()
		{
			OnReconstructorParamChanged();
		}

		public void OnEmulateData(bool allowed)
		{
			_shotBtn.Visibility = allowed ? ViewStates.Visible : ViewStates.Gone;
		}

		public void OnAscanModeUpdate(ConfigAscanEnum type)
		{
			_plot.Refresh(BscanRefreshMode.AscanViewUpdate);
			_plot.Refresh(BscanRefreshMode.AscanTypeUpdate);
		}

		public void OnCursorTypeChanged(ConfigCursorType value)
		{
			_plot.Refresh(BscanRefreshMode.CursorTypeChanged);
			UpdateCursorsText();
			UpdateAmplitudeText();
		}

		public void OnMatrixRenderChanged(ConfigRenderMode2D mode)
		{
			_plot.EnsureSeekbar();
			_plot.Refresh(BscanRefreshMode.SliceChanged);
		}

		/// <summary>
		/// The handler is detached during the set so that any RangeChanged raised by this
		/// programmatic change is not sent back to ConfigManager.
		/// </summary>
		public void OnSeekbarValueChanged(int min, int max)
		{
			_plot.RangeChanged -= PlotOnRangeChanged;
			_plot.SetSeekbarValues(min, max);
			_plot.RangeChanged += PlotOnRangeChanged;

			_plot.Refresh(BscanRefreshMode.SliceChanged);
		}

		public void OnZoomPan()
		{
			_plot.Refresh(BscanRefreshMode.HardwareZoomPanUpdate);
			UpdateCursorsText();
		}

		/// <summary>
		/// Only a visible plot needs a new surface for the new grid; a map reload is then
		/// requested, and that reload also skips hidden pages.
		/// </summary>
		public void OnGridChanged(ConfigMapGrid grid)
		{
			_plot.EnsureSeekbar();
			if (Owner.CurrentItem == PageContentType.Bscan)
			{
				_plot.ReallocateSurface();
			}
			RequireMapCalculation();
		}

		public void OnMapItemAdded()
		{
			_plot.EnsureSeekbar();
		}

		public void OnMapItemDeleted()
		{
			var measureMap = MainApplication.CurrentMap;
			// The deleted item may have been the one at the cursor, so the cursor shot is looked
			// up again.
			_currentMapShot = measureMap.GetItem(measureMap.CursorX, measureMap.CursorY);
			_plot.EnsureSeekbar();
			RequireMapCalculation();
		}

		public void OnMapItemOverriden(Action onComplete = null)
		{
			RequireMapCalculation(onComplete);
		}

		/// <summary>
		/// The velocity readout always follows the cursor, but the plot reloads only for a
		/// single-cell grid on the visible page.
		/// </summary>
		public void OnMapCursorChanged(MapShot item)
		{
			_currentMapShot = item;
			UpdateVelocityText();

			if (MainApplication.CurrentMap.Config.GridType != ConfigMapGrid.Single)
				return;
			if (Owner.CurrentItem != PageContentType.Bscan)
				return;

			// The item is stored before the event is set so that the worker reads the new value
			// once it wakes.
			_mapCursorItem = item;
			_mapCursorSync.Set();
		}

		public void OnMapAreaChanged()
		{
			_plot.EnsureSeekbar();
			RequireMapCalculation();
		}

		/*
		 * Main experiment
		 */
		public void EnableDoButton(bool enabled)
		{
			_shotBtn.Enabled = enabled;
		}

		/// <summary>
		/// In Bscan or Crack mode, and in Map mode, _processing is cleared only in the completion
		/// callback; any other mode clears it at once.
		/// </summary>
		public void DoShot(Action onComplete = null)
		{
			if (_processing)
				return;
			_processing = true;

			var context = Activity;
			switch (Jalbetor.Utils.AppSettings.Mode)
			{
				case ModeOption.Bscan:
				case ModeOption.Crack:
					_plot.ShotOnBscan(false, () =>
					{
						onComplete?.Invoke();
						_amplitudeCanBeAdded = true;
						_processing = false;
					});
					break;

				case ModeOption.Map:
					var measureMap = MainApplication.CurrentMap;
					_currentMapShot = measureMap.GetItem(measureMap.CursorX, measureMap.CursorY);
					// The map shot runs on a pool thread, so showing and hiding the loader and
					// clearing the flags are posted to the UI thread.
					ThreadPool.QueueUserWorkItem(delegate
					{
						context.RunOnUiThread(() => context.ShowLoading(context.GetString(Resource.String.label_shooting)));
						_plot.ShotOnMap(() =>
						{
							onComplete?.Invoke();
							context.RunOnUiThread(() =>
							{
								context.HideLoading();
								_amplitudeCanBeAdded = true;
								_processing = false;
							});
						});
					});
					break;

				default:
					_amplitudeCanBeAdded = false;
					_processing = false;
					break;
			}
		}

		/// <summary>
		/// When the selected area has no items, the plot is cleared and onComplete runs at once;
		/// otherwise both happen after a load on a pool thread.
		/// </summary>
		public void ReloadMapShots(Action onComplete = null)
		{
			var context = Activity;
			var measureMap = MainApplication.CurrentMap;
			if (measureMap.HasItemsInArea(measureMap.SelectedDataArea))
			{
				context.ShowLoading(Context.GetText(Resource.String.label_data_loading));
				ThreadPool.QueueUserWorkItem(delegate
				{
					// рекурсивно загружаем элементы
					_plot.LoadMapShots();
					// This runs on the pool thread, so a callback that touches views must marshal
					// to the UI thread itself.
					onComplete?.Invoke();
					context.RunOnUiThread(() => context.HideLoading());
				});
			}
			else
			{
				_plot.Clear();
				onComplete?.Invoke();
				context.HideLoading();
			}
		}

		/// <summary>
		/// Defers map work while this page is hidden; the reload happens when the page is selected
		/// or the plot loads.
		/// </summary>
		public void RequireMapCalculation(Action onComplete = null)
		{
			if (Owner.CurrentItem == PageContentType.Bscan)
			{
				ReloadMapShots(onComplete);
			}
			else
			{
				onComplete?.Invoke();
			}
		}

		/*
		 * Вспомогательные команды
		 */
		private void ApplyConfigText(BscanConfig config)
		{
			// Gains are applied to the readouts as given in the config, then velocity and the axis
			// title are updated from the same config.
			_analogGainBarItem.Value = config.AnalogGain;
			_analogGainBarItem.RefreshValue();

			_colorGainBarItem.Value = config.ColorGain;
			_colorGainBarItem.RefreshValue();

			UpdateVelocityText();
			UpdateAxisLabels(config.ProjectionType);
		}

		private void UpdateCursorsText()
		{
			var unit = AppSettings.Unit;
			_xBarItem.Value = Utils.MathHelper.ToMeasureValue(_plot.RealCursorXUnit, unit);
			_xBarItem.RefreshValue();

			_zBarItem.Value = Utils.MathHelper.ToMeasureValue(_plot.RealCursorYUnit, unit);
			_zBarItem.RefreshValue();
		}

		private void UpdateAmplitudeText()
		{
			// Amplitude is read at the cursor's sample position, not at its unit-converted
			// position.
			var value = _plot.GetAmplitudeDecibel(_plot.RealCursorX, _plot.RealCursorY);
			_amplitudeBarItem.Value = value;
			_amplitudeBarItem.RefreshValue();
		}

		/// <summary>
		/// Velocity is the measured value when the config's UseMeasuredValues is set, otherwise the
		/// configured material speed. It stays 0 in map mode with no cursor shot, and in any other
		/// mode.
		/// </summary>
		private void UpdateVelocityText()
		{
			var unit = AppSettings.Unit;
			var mode = Jalbetor.Utils.AppSettings.Mode;
			_velocityBarItem.Value = 0;
			switch (mode)
			{
				case ModeOption.Bscan:
				case ModeOption.Crack:
					var measure = mode == ModeOption.Crack ? MainApplication.CurrentCrack : MainApplication.CurrentBscan;
					_velocityBarItem.Value = 
						Utils.MathHelper.ToMeasureVelocityValue(measure.Config.UseMeasuredValues ? measure.Velocity : measure.Config.MaterialSpeed, unit);
					break;

				case ModeOption.Map:
					var map = MainApplication.CurrentMap;
					var item = _currentMapShot;
					if (item != null)
					{
						_velocityBarItem.Value = Utils.MathHelper.ToMeasureVelocityValue(map.Config.UseMeasuredValues ? item.Velocity : map.Config.MaterialSpeed, unit);
					}
					break;
			}
			_velocityBarItem.RefreshValue();
		}

		private void UpdateAxisLabels(ConfigProjectionView value)
		{
			// In the C-scan projection the second cursor axis is a horizontal one, so its title
			// reads Y instead of Z.
			_zBarItem.TitleLabel = Context.GetText(value == ConfigProjectionView.CScan ?
				Resource.String.label_y :
				Resource.String.label_z);
		}

		/*
		 * Нотификации по плоту
		 */
		private void PlotOnLoaded()
		{
			// This event can arrive from a non-UI thread, so all view work is posted to the UI
			// thread.
			var context = Activity;
			// Tracks whether a reload was started; if none was, the plot is cleared so it does not
			// show stale data.
			var loading = false;
			context.RunOnUiThread(() =>
			{
				context.HideLoading();
				switch (Jalbetor.Utils.AppSettings.Mode)
				{
					case ModeOption.Bscan:
					case ModeOption.Crack:
						var measure = Jalbetor.Utils.AppSettings.Mode == ModeOption.Crack ? MainApplication.CurrentCrack : MainApplication.CurrentBscan;
						if (measure.RawData != null && measure.MeasureData != null)
						{
							loading = true;
							_plot.ShotOnBscan(true);
						}
						break;

					// Map mode always reloads; ReloadMapShots itself clears the plot when the area
					// is empty.
					case ModeOption.Map:
						loading = true;
						ReloadMapShots();
						break;
				}

				if (!loading)
				{
					_plot.Clear();
				}
			});
		}

		private void PlotOnCursorChanged()
		{
			UpdateCursorsText();
			UpdateAmplitudeText();
		}

		private void PlotOnCursorAmplitudeFound()
		{
            UpdateCursorsText();
            UpdateAmplitudeText();
            // A point is added to the amplitude sidebar only in Bscan mode, only while that
            // sidebar is open, and only for the first amplitude event after a shot.
            if (Jalbetor.Utils.AppSettings.Mode == ModeOption.Bscan
                && Activity.SidebarContent.CurrentItem == SidebarContentType.AmplitudeMeasuring && _amplitudeCanBeAdded)
            {
                var x = _plot.RealCursorXUnit;
                var y = _plot.RealCursorYUnit;
                var value = _plot.GetAmplitudeDecibel(_plot.RealCursorX, _plot.RealCursorY);
                ((AmplitudeSidebar)Activity.SidebarContent.GetContent(SidebarContentType.AmplitudeMeasuring)).OnAddItem(new Amplitude2D
                {
                    X = x,
                    Y = y,
                    Value = value
                });
            }
			// The flag is consumed even when no point was added, so later cursor moves after the
			// shot never add points.
			if (_amplitudeCanBeAdded)
			{
				_amplitudeCanBeAdded = false;
			}
		}

		private void PlotOnDataReady()
		{
			UpdateCursorsText();
			UpdateAmplitudeText();
			UpdateVelocityText();
		}

		private void PlotOnDataCleared()
		{
			UpdateCursorsText();
			UpdateAmplitudeText();
			UpdateVelocityText();
		}

		/// <summary>
		/// Range changes made by the user on the plot's seekbar are sent to the config manager.
		/// </summary>
		private void PlotOnRangeChanged(int min, int max)
		{
			Activity.ConfigManager.OnRangeChanged(min, max);
		}

		/*
		 * Рассчитывает шот для карты
		 * выполняется в отдельном потоке
		 */
		private void MapCursorWorkerOnDoWork(object sender, DoWorkEventArgs e)
		{
			// Worker loop: wait for a cursor signal, then in map mode either clear the plot or
			// reload shots while a loader is shown.
			var context = Activity;
			var worker = (BackgroundWorker)sender;
			while (!worker.CancellationPending)
			{
				// The one-second timeout makes the loop check for cancellation at least once a
				// second, even when no cursor change arrives.
				if (_mapCursorSync.WaitOne(1000))
				{
					// Resetting before loading means a cursor move that arrives during the load
					// sets the event again and causes one more pass.
					_mapCursorSync.Reset();
					if (Jalbetor.Utils.AppSettings.Mode == ModeOption.Map)
					{
						if (_mapCursorItem == null)
						{
							context.RunOnUiThread(() => _plot.Clear());
						}
						else
						{
							// LoadMapShots runs on this worker thread, so only the loader and
							// readout updates are posted to the UI thread.
							context.RunOnUiThread(() => context.ShowLoading(context.GetString(Resource.String.label_changing_tab)));
							_plot.LoadMapShots();
							context.RunOnUiThread(() =>
							{
								UpdateVelocityText();
								context.HideLoading();
							});
						}						
					}
				}
			}
		}

		private void ShotBtnOnClick(object sender, EventArgs e)
		{
			// Bscan and Crack read the measurement mode from the global config, and other modes
			// from the current config.
			var config = Jalbetor.Utils.AppSettings.Mode
				is ModeOption.Bscan
				or ModeOption.Crack
				? MainApplication.GlobalConfig
				: MainApplication.CurrentConfig;
			// The first data argument is always the array sample. The second is the matrix sample
			// in matrix mode and the array sample otherwise.
			Activity.ConnectionManager.DoMeasure(MainApplication.ArrayFakeData, config.MeasurementMode == ConfigMeasurementMode.Matrix ? MainApplication.MatrixFakeData : MainApplication.ArrayFakeData, "");
		}
	}
}
