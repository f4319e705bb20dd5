/*
 * Manages the device session for the main activity. A background status worker polls the stored
 * connection config, pings the configured devices, reads their identity and calls Start, which
 * builds a communication engine, subscribes its events and queues a pairing message before
 * starting it on the thread pool. Connect, disconnect, data, battery and self-check events come
 * back into the private handlers, which update `_status`, push settings, convert samples to floats
 * and feed the active page through DoMeasure. Map shots are saved in order on a dedicated
 * background looper thread, which OnActivityStart must create before any map measurement is
 * handled. Most outgoing commands pass through SendParam, which drops them unless the status is
 * Connected.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Android.OS;
using Android.Views;
using Android.Widget;
using CommunicationShared;
using CoreLibrary.Utils;
using Java.Net;
using Jalbetor.Classes;
using Jalbetor.Ogl.Compute;
using Jalbetor.UI;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Pages;
using Jalbetor.UI.Sidebars;
using Jalbetor.Utils;
using JalbetorNeoCommunicationEngine = CommunicationShared.JalbetorNeoCommunicationEngine;
using JalbetorNeoIdentityEngine = CommunicationShared.JalbetorNeoIdentityEngine;

namespace Jalbetor
{
    /// <summary>
    /// One instance per activity; the activity lifecycle methods below drive it, and the device
    /// engine's events call back into it from non-UI threads, so UI work goes through
    /// RunOnUiThread.
    /// </summary>
    public class ConnectionManager
    {
        #region Constants

        /// <summary>
        /// Milliseconds between battery requests while connected; the status worker compares
        /// elapsed time against it on each 250 ms pass.
        /// </summary>
        private const int BATTERY_CHECK_TIME = 2000;

        #endregion

        #region Private Fields

        /// <summary>
        /// Restarted when the device starts collecting data and stopped when the data arrives, so
        /// its elapsed time is the transfer time used in the benchmark log.
        /// </summary>
        private readonly Stopwatch _debugWatcher = new Stopwatch();

        /// <summary>
        /// Moves from Idle to Connecting in Start, to Connected or Idle in the connected handler,
        /// and back to Idle in the disconnected handler.
        /// </summary>
        private ConnectStatus _status;
        /// <summary>
        /// Null whenever no session exists; created in Start and disposed and cleared in the
        /// disconnected handler.
        /// </summary>
        private JalbetorNeoCommunicationEngine _client;
        private readonly MainActivity _activity;
        private View _alertView;
        /// <summary>
        /// Runs StatusListenerOnDoWork until cancelled; it is started on resume and cancelled on
        /// pause.
        /// </summary>
        private readonly BackgroundWorker _statusListener;

        /// <summary>
        /// Created on each activity start and quit on stop, so it is null before the first
        /// OnActivityStart.
        /// </summary>
        private MapHandlerThread _mapHandler;

        /// <summary>
        /// True during the one-second pause before the map cursor advances; DoMeasure drops any
        /// data that arrives while it is set.
        /// </summary>
        private bool _waitingMeasure;        

        #endregion

        #region .ctor

        public ConnectionManager(MainActivity activity)
        {
            _activity = activity;
            _status = ConnectStatus.Idle;
            _client = null;

            // Cancellation is needed because the DoWork loop exits only when CancellationPending
            // becomes true.
            _statusListener = new BackgroundWorker()
            {
                WorkerReportsProgress = false,
                WorkerSupportsCancellation = true
            };
            _statusListener.DoWork += StatusListenerOnDoWork;

            // The firmware warning view is inflated once, with the version string formatted into
            // its text, and reused by every warning dialog Start shows.
            _alertView = _activity.LayoutInflater.Inflate(Resource.Layout.layout_firmware_policy, null, false);
            var text = _alertView.FindViewById<TextView>(Resource.Id.warning_text);
            text.Text = String.Format(_activity.GetText(Resource.String.firmware_policy), "2.43.0");
        }

        #endregion

        #region Properties

        public bool IsConnected => _status == ConnectStatus.Connected;

        /// <summary>
        /// False when the current mode is B-scan or Crack and that mode's config is in offline
        /// mode; the Send methods that check it drop their message in that case.
        /// </summary>
        protected bool IsSendAllowed
        {
            get
            {
                var mode = AppSettings.Mode;
                var bscan = MainApplication.CurrentBscan;
                if (mode == ModeOption.Bscan && bscan.Config.OfflineMode)
                {
                    return false;
                }

                var crack = MainApplication.CurrentCrack;
                if (mode == ModeOption.Crack && crack.Config.OfflineMode)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// True while save messages are still pending on the map thread; it reads the handler
        /// created in OnLooperPrepared.
        /// </summary>
        public bool HasMapItemsInQueue => _mapHandler.HasSaveMessages;

        #endregion

        #region Public members

        /// <summary>
        /// Activity onStart
        /// </summary>
        public void OnActivityStart()
        {
            // A new thread per activity start, because the previous one was quit in OnActivityStop
            // and cannot be restarted.
            _mapHandler = new MapHandlerThread(_activity);
            _mapHandler.Start();
        }
        
        /// <summary>
        /// Activity onStop
        /// </summary>
        public void OnActivityStop()
        {
            // The connection config is persisted before the map thread quits.
            AppSettings.ConnectionConfig = MainApplication.ConfigConnection;
            // QuitSafely still handles the save messages that are already queued before the looper
            // ends, so queued map shots are not lost.
            _mapHandler.QuitSafely();
        }
        
        /// <summary>
        /// Activity onResume
        /// </summary>
        public void OnActivityResume()
        {
            // A live session is asked to finish on resume; Stop does not change `_status` itself,
            // so the worker reconnects only after the disconnected handler has set it back to
            // Idle.
            if (IsConnected)
            {
                Stop();
            }

            // The IsBusy check keeps RunWorkerAsync from being called on a worker that is already
            // running, which BackgroundWorker rejects.
            if (!_statusListener.IsBusy)
            {
                _statusListener.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Activity onPause
        /// </summary>
        public void OnActivityPause()
        {
            // CancelAsync only sets CancellationPending; the loop ends on its next check, after
            // any sleep or ping that is under way.
            if (_statusListener.IsBusy)
            {
                _statusListener.CancelAsync();
            }
        }

        /// <summary>
        /// Called repeatedly by the status worker, so each guard returns quietly. Start leaves
        /// `_status` at Connecting, and the connected and disconnected handlers finish the state
        /// change.
        /// </summary>
        protected void Start(ConfigConnectionType type, Connection master, Connection slave = null)
        {
            // While Connecting or Connected, further calls from the status worker are ignored, so
            // one session is made at a time.
            if (_status != ConnectStatus.Idle)
            {
                return;
            }
            
            // Horizontal and Vertical need both a master and a slave; Single needs only the
            // master.
            if (master == null || ((type == ConfigConnectionType.Horizontal || type == ConfigConnectionType.Vertical) && slave == null))
            {
                return;
            }
            
            // When the version check returns true, master and slave are cleared from the config so
            // the worker stops retrying this device, and a warning is shown instead of connecting.
            if (Utils.License.CompareVersion("2.43.0", master.FirmwareVersion))
            {
                var config = MainApplication.ConfigConnection;
                config.Master = null;
                config.Slave = null;

                _activity.RunOnUiThread(() =>
                {
                    OnConfigChanged(config);

                    var builder = new Alert.Builder(_activity);
                    builder.SetView(_alertView);
                    var dialog = builder.Create(false);
                    dialog.Show();
                });
                return;
            }
            
            // The status is set before the engine exists, so a second Start call made during setup
            // returns at the first guard.
            _status = ConnectStatus.Connecting;
            _activity.RunOnUiThread(() => _activity.ShowLoading(_activity.GetText(Resource.String.device_connecting)));

            // Every handler attached here is detached in DeviceOnNetworkDisconnectedEvent before
            // the engine is disposed.
            _client = new JalbetorNeoCommunicationEngine() {IsProcessedLinear = true};
            _client.NetworkConnectedEvent += DeviceOnNetworkConnectedEvent;
            _client.NetworkDisconnectedEvent += DeviceOnNetworkDisconnectedEvent;
            _client.AscanAnalysisFullDataReceivedEvent += DeviceOnAscanDataReceivedEvent;
            _client.LinearDataReceivedEvent += DeviceOnDataReceivedEvent;
            _client.MatrixDataReceivedEvent += DeviceOnDataReceivedEvent;
            _client.CollectingDataEvent += DeviceOnStartCollectingDataEvent;
            _client.MasterBatteryInfoEvent += DeviceOnMasterBatteryInfoEvent;
            _client.SlaveBatteryInfoEvent += DeviceOnSlaveBatteryInfoEvent;
            _client.SensorCheckDataReadyEvent += DeviceOnCheckDataReadyEvent;

            // The pairing message is queued before Start so it is the first command the engine
            // handles; other connection types queue no pairing message.
            switch (type)
            {
                case ConfigConnectionType.Single:
                    _client.PushMessage(StartPairCommunicationMessage.New8x4(master.IP));
                    break;
                case ConfigConnectionType.Horizontal:
                    _client.PushMessage(StartPairCommunicationMessage.New16x4(master.IP, slave.IP));
                    break;
                case ConfigConnectionType.Vertical:
                    _client.PushMessage(StartPairCommunicationMessage.New8x8(master.IP, slave.IP));
                    break;
            }

            // Start runs off the caller's thread; if it throws, the disconnected handler resets
            // the status to Idle and disposes the engine so the worker can retry.
            ThreadPool.QueueUserWorkItem(a =>
            {
                try
                {
                    _client.Start();
                }
                catch (Exception)
                {
                    DeviceOnNetworkDisconnectedEvent();
                }
            });
        }

        /// <summary>
        /// Does nothing while Idle; otherwise it only queues a finish message for the engine.
        /// </summary>
        public void Stop()
        {
            if (_status == ConnectStatus.Idle)
            {
                return;
            }
            
            _client?.PushMessage(new FinishCommunicationMessage());
        }

        /// <summary>
        /// Measure with given data.
        /// </summary>
        /// <param name="measureData">A data to display.</param>
        /// <param name="rawData">A data to save.</param>
        /// <param name="message">A benchmark log data.</param>
        public void DoMeasure(float[] measureData, float[] rawData, string message = "")
        {
            #region Vars

            // Data that arrives during the one-second cursor pause is dropped, not queued.
            if (_waitingMeasure)
            {
                return;
            }

            var mode = AppSettings.Mode;
            var bscan = MainApplication.CurrentBscan;
            var crack = MainApplication.CurrentCrack;
            var map = MainApplication.CurrentMap;

            // In offline mode the calling thread blocks until the config manager invokes the
            // callback, and only then does the shot go on.
            if (mode == ModeOption.Bscan && bscan.Config.OfflineMode ||
                mode == ModeOption.Crack && crack.Config.OfflineMode)
            {
                var bad = new ManualResetEvent(false);

                _activity.ConfigManager.OnDisableOffline(() => bad.Set());

                // WaitOne blocks the engine's event thread as well, so no further data events are
                // handled until the callback fires.
                bad.WaitOne();
                bad.Reset();
            }

            // These flags are captured by the local functions below, which run later through page
            // callbacks and UI-thread posts.
            var mapItemsChanged = false;
            var mapOverrideItem = false;
            var mapShot = new MapShot(map.CursorX, map.CursorY);

            switch (mode)
            {
                case ModeOption.Bscan:
                    bscan.Load(null); //file was selected for viewing saved file
                    bscan.MeasureData = measureData;
                    bscan.RawData = rawData;
                    break;
                case ModeOption.Crack:
                    crack.Load(null); //file was selected for viewing saved file
                    crack.MeasureData = measureData;
                    crack.RawData = rawData;
                    break;
                case ModeOption.Map:
                    // The override check comes before AddItem because the cursor cell is filled
                    // once the item is added.
                    mapOverrideItem = map.HasItem(map.CursorX, map.CursorY);
                    var count = map.Items.Count;
                    map.AddItem(mapShot);
                    map.MeasureData = measureData;
                    map.RawData = rawData;

                    if (!mapOverrideItem)
                    {
                        // True only when the item count moves from one or fewer to more than one;
                        // for example, a count of 1 growing to 2 sets it, and 2 growing to 3 does
                        // not.
                        mapItemsChanged = count <= 1 && map.Items.Count > 1;
                        _activity.RunOnUiThread(() => _activity.ConfigManager.OnMapItemAdded());
                    }

                    break;
            }

            #endregion

            #region Page Measure

            // Queues the map save and updates the map UI. It runs only after the page has finished
            // its shot, or at once when the current page is neither B-scan nor Volume.
            void Final()
            {
                if (mode == ModeOption.Map)
                {
                    var item = new MapSaveItem {Item = mapShot};
                    // The map's current data is copied into the save item's own arrays, so the
                    // saved shot does not change when the next measurement overwrites the map's
                    // data.
                    map.CopyData(ref item.MeasureData, ref item.RawData, ref item.ReconstructedData);

                    // Saves are queued to the map thread, which writes them in arrival order.
                    _mapHandler.AddSaveMessage(item);
                    _activity.RunOnUiThread(() =>
                    {
                        if (mapItemsChanged)
                        {
                            _activity.ConfigManager.OnMapItemsCountChanged(false);
                        }

                        var sidebar = (MapSidebar)_activity.SidebarContent.GetContent(SidebarContentType.Map);
                        sidebar.AddItem(mapShot, mapOverrideItem);

                        void ChangeActiveState()
                        {
                            // Sizes and the last cursor position are read before the step, so the
                            // code can tell whether the step actually moved the cursor.
                            var sizeX = map.Config.SizeX;
                            var sizeY = map.Config.SizeY;
                            var lastX = map.CursorX;
                            var lastY = map.CursorY;
                            var direction = map.Config.ShotDirection;

                            // Wrapping applies only when the size on the travel axis is above
                            // zero; with a size of 0 the cursor keeps moving without bound.
                            switch (direction)
                            {
                                // With SizeX of 3 and CursorX of 3, the step gives 4, which is
                                // greater than 3, so X returns to 0 and Y moves to the next row.
                                // The wrap also happens if the increment left CursorX unchanged.
                                case ConfigMapDirection.Right:
                                    map.CursorX++;

                                    if (sizeX > 0)
                                    {
                                        if (map.CursorX > sizeX || lastX == map.CursorX)
                                        {
                                            map.CursorX = 0;
                                            map.CursorY++;
                                        }
                                    }

                                    break;
                                // The same wrap as Right, but on the Y axis; a wrap moves to the
                                // next column.
                                case ConfigMapDirection.Down:
                                    map.CursorY++;

                                    if (sizeY > 0)
                                    {
                                        if (map.CursorY > sizeY || lastY == map.CursorY)
                                        {
                                            map.CursorY = 0;
                                            map.CursorX++;
                                        }
                                    }

                                    break;
                                // The wrap happens only when the decrement leaves CursorX at 1 and
                                // equal to its old value; X then jumps to SizeX and Y moves to the
                                // next row.
                                case ConfigMapDirection.Left:
                                    map.CursorX--;
                                    
                                    if (sizeX > 0)
                                    {
                                        if (map.CursorX == 1 && lastX == map.CursorX)
                                        {
                                            map.CursorX = sizeX;
                                            map.CursorY++;
                                        }
                                    }
                                    
                                    break;
                                // The same rule as Left on the Y axis; a wrap resets Y to SizeY
                                // and moves X to the next column.
                                case ConfigMapDirection.Up:
                                    map.CursorY--;

                                    if (sizeY > 0)
                                    {
                                        if (map.CursorY == 1 && lastY == map.CursorY)
                                        {
                                            map.CursorY = sizeY;
                                            map.CursorX++;
                                        }
                                    }
                                    
                                    break;
                            }

                            _activity.RunOnUiThread(() =>
                            {
                                sidebar.AutoScroll();
                                _activity.ConfigManager.OnMapCursorChanged();
                            });
                        }

                        // A multi grid, or no shot direction, advances the cursor at once with no
                        // pause.
                        if (map.Config.GridType == ConfigMapGrid.Multi || map.Config.ShotDirection == ConfigMapDirection.None)
                        {
                            ChangeActiveState();
                        }
                        else
                        {
                            // The one-second pause runs on the thread pool so the UI thread is not
                            // blocked, and `_waitingMeasure` drops new data until the cursor has
                            // moved.
                            ThreadPool.QueueUserWorkItem(a =>
                            {
                                _waitingMeasure = true;
                                Thread.Sleep(1000);
                                ChangeActiveState();
                                _waitingMeasure = false;
                            });
                        }
                    }); //run on ui thread
                }
            }

            // Passed to the pages as their completion callback. It always runs Final first and
            // builds the benchmark text only when benchmarking is on.
            void AddLog(ILogPage page)
            {
                Final();
                
                if (MainApplication.ConfigUI.DoBenchmark)
                {
                    var logDict = page.DebugLog;
                    if (logDict.Count > 0)
                    {
                        // Each entry becomes "key - value ms", with lines joined by CRLF and no
                        // trailing break. For example, entries of 5 and 7 ms give a total of 12
                        // ms, and the text is headed "Processing (12 ms):".
                        var log = "";
                        var full = 0L;
                        var index = 0;

                        foreach (var (key, value) in logDict)
                        {
                            log += string.Format("{0} - {1} ms", key, value);
                            if (index < logDict.Count - 1)
                            {
                                log += "\r\n";
                            }

                            full += value;
                            index++;
                        }

                        Log.Debug(log);

                        // A CRLF separates the connection timing passed in from the processing
                        // text added next.
                        if (!string.IsNullOrEmpty(message))
                        {
                            message += "\r\n";
                        }

                        message += string.Format("Processing ({0} ms):\r\n{1}", full, log);
                    }

                    if (!string.IsNullOrEmpty(message))
                    {
                        _activity.RunOnUiThread(() => { Alert.Show(_activity, message); });
                    }
                }
            }

            #endregion

            // B-scan and Volume pages finish asynchronously and call AddLog when done. An
            // overridden map cell goes through OnMapItemOverriden instead of DoShot.
            switch (_activity.PageContent.CurrentItem)
            {
                case PageContentType.Bscan:
                {
                    var d2Page = (BscanPage) _activity.PageContent.GetContent(PageContentType.Bscan);
                    if (mapOverrideItem)
                    {
                        d2Page.OnMapItemOverriden(() => AddLog(d2Page));
                    }
                    else
                    {
                        d2Page.DoShot(() => AddLog(d2Page));
                    }

                    break;
                }
                case PageContentType.Volume:
                {
                    var d3Page = (VolumePage) _activity.PageContent.GetContent(PageContentType.Volume);
                    if (mapOverrideItem)
                    {
                        d3Page.OnMapItemOverriden(() => AddLog(d3Page));
                    }
                    else
                    {
                        d3Page.DoShot(() => AddLog(d3Page));
                    }

                    break;
                }
                // Pages without a shot routine finish at once; this is the only branch that hides
                // the loading view shown for matrix collection.
                default:
                    Final();
                    _activity.RunOnUiThread(() => _activity.HideLoading());
                    if (MainApplication.ConfigUI.DoBenchmark && !string.IsNullOrEmpty(message))
                    {
                        _activity.RunOnUiThread(() =>
                        {
                            Alert.Show(_activity, message);
                        });
                    }
                    break;
            }
        }

        public void OnConfigChanged(ConnectionConfig config)
        {
            // The config is persisted before the pages are notified, so any of them that reads
            // AppSettings sees the new values.
            AppSettings.ConnectionConfig = config;
            ((ConnectionPage) _activity.PageContent.GetContent(PageContentType.Connection)).OnConfigChanged(config);
            ((AscanPage) _activity.PageContent.GetContent(PageContentType.Ascan)).OnConnectionConfigChanged(config);
            ((ConfigAscanSidebar) _activity.SidebarContent.GetContent(SidebarContentType.AscanConfig))
                .OnConnectionConfigChanged(config);
            _activity.StatusBar.OnConnectionConfigChanged(config);
            // Stop ends the current session; the status worker connects again with the new config
            // only once `_status` is back to Idle.
            Stop();
        }

        /// <summary>
        /// Sends a B-scan config params to device.
        /// </summary>
        public void SendConfig(BscanConfig config)
        {
            // Both the connection and offline checks come first; otherwise five settings messages
            // are queued in a fixed order.
            if (!IsConnected)
            {
                return;
            }

            // Offline mode keeps the device settings from being changed while saved data is being
            // viewed.
            if (!IsSendAllowed)
            {
                return;
            }

            _client.PushMessage(new SetGainMessage(config.AnalogGain));
            _client.PushMessage(new SetTGCMessage(config.TGC));
            _client.PushMessage(new SetTGCDelayMessage(config.TGCDelay));
            _client.PushMessage(new SetPeriodsMessage(config.TractPeriods));
            _client.PushMessage(new SetOperatingFreqencyMessage(config.FilterFrequency));
        }

        /// <summary>
        /// Sends a A-scan config params to device.
        /// </summary>
        public void SendConfig(AscanConfig config)
        {
            if (!IsConnected)
            {
                return;
            }

            _client.PushMessage(new SetAscanAveragingMessage(config.AverageCount));

            // The config holds transmitter numbers starting at 1 and the messages take them
            // starting at 0, so transmitter 1 is sent as 0. Vertical connections send no
            // transmitter messages.
            switch (MainApplication.ConfigConnection.Type)
            {
                case ConfigConnectionType.Single:
                    // Quadro is sent before Single on both 8x4 and 16x4.
                    _client.PushMessage(new SetQuadro8x4TransmitterMessage(config.QuadroTransmitter - 1));
                    _client.PushMessage(new SetSingle8x4TransmitterMessage(config.SingleTransmitter - 1));
                    break;
                case ConfigConnectionType.Horizontal:
                    _client.PushMessage(new SetQuadro16x4TransmitterMessage(config.QuadroTransmitter - 1));
                    _client.PushMessage(new SetSingle16x4TransmitterMessage(config.SingleTransmitter - 1));
                    break;
            }
        }

        /// <summary>
        /// Sends a measurement mode to device.
        /// </summary>
        public void SendMeasureState()
        {
            if (!IsConnected)
            {
                return;
            }

            if (!IsSendAllowed)
            {
                return;
            }

            // Mode and measurement mode together pick the parameter. Ascan sends 2 for Array and 1
            // for Matrix; B-scan, Crack and Map send 5 for Array and 7 for Matrix; any other
            // combination sends 0.
            var measurementMode = MainApplication.CurrentConfig.MeasurementMode;
            var param = 0;

            switch (AppSettings.Mode)
            {
                case ModeOption.Ascan:
                {
                    switch (measurementMode)
                    {
                        case ConfigMeasurementMode.Array:
                            param = 2;
                            break;
                        case ConfigMeasurementMode.Matrix:
                            param = 1;
                            break;
                    }

                    break;
                }
                case ModeOption.Bscan:
                case ModeOption.Crack:
                case ModeOption.Map:
                {
                    switch (measurementMode)
                    {
                        case ConfigMeasurementMode.Array:
                            param = 5;
                            break;
                        case ConfigMeasurementMode.Matrix:
                            param = 7;
                            break;
                    }

                    break;
                }
            }

            SendParam(new SetMeasuringStateMessage(param));
        }

        /// <summary>
        /// Sends a selfcheck mode to device.
        /// </summary>
        public void SendSelfcheck(DeviceConnectionState state)
        {
            if (!IsConnected)
            {
                return;
            }

            // Master sends 9 and Slave sends 10; any other state sends -1.
            var param = -1;
            switch (state)
            {
                case DeviceConnectionState.Master:
                    param = 9;
                    break;
                case DeviceConnectionState.Slave:
                    param = 10;
                    break;
            }

            SendParam(new SetMeasuringStateMessage(param));
        }

        /// <summary>
        /// Send vector length.
        /// </summary>
        public void SendVectorLength(int length)
        {
            // Like the other Send methods, this one is dropped by SendParam unless connected.
            SendParam(new SetVectorLengthMessage(length));
        }

        /// <summary>
        /// Send LED state.
        /// </summary>
        public void SendLED(bool value)
        {
            SendParam(new SetLaserMessage(value));
        }

        /// <summary>
        /// Set Gain.
        /// </summary>
        /// <param name="value">Gain number (0 - 36)</param>
        public void SendGain(int value)
        {
            if (!IsSendAllowed)
            {
                return;
            }

            SendParam(new SetGainMessage(value));
        }

        /// <summary>
        /// Set TGC.
        /// </summary>
        /// <param name="value">TGC number (30 - 75)</param>
        public void SendTGC(float value)
        {
            if (!IsSendAllowed)
            {
                return;
            }

            SendParam(new SetTGCMessage(value));
        }

        /// <summary>
        /// Set TGC delay.
        /// </summary>
        /// <param name="value">TGC delay number (0 - 200)</param>
        public void SendTGCDelay(int value)
        {
            if (!IsSendAllowed)
            {
                return;
            }

            SendParam(new SetTGCDelayMessage(value));
        }

        /// <summary>
        /// Set Periods number.
        /// </summary>
        /// <param name="value">Periods number (1.0 - 6.0)</param>
        public void SendPeriodsNumber(float value)
        {
            if (!IsSendAllowed)
            {
                return;
            }

            SendParam(new SetPeriodsMessage(value));
        }

        /// <summary>
        /// Set Operating frequency.
        /// </summary>
        /// <param name="value">Operating frequency (2 - 5 Mhz)</param>
        public void SendOperatingFrequency(int value)
        {
            if (!IsSendAllowed)
            {
                return;
            }

            SendParam(new SetOperatingFreqencyMessage(value));
        }

        /// <summary>
        /// Set amplification state.
        /// </summary>
        public void SendAmplification(bool value)
        {
            SendParam(new SetAmplificationMessage(value));
        }

        /// <summary>
        /// Set averaging count.
        /// </summary>
        public void SendAscanAveraging(int value)
        {
            SendParam(new SetAscanAveragingMessage(value));
        }

        /// <summary>
        /// Single emitter.
        /// </summary>
        public void SendSingleTransmitter(int value)
        {
            // Unlike SendConfig, the value is sent as given, so callers pass the number the device
            // uses. Vertical connections send nothing here or in SendQuadroTransmitter.
            switch (MainApplication.ConfigConnection.Type)
            {
                case ConfigConnectionType.Single:
                    SendParam(new SetSingle8x4TransmitterMessage(value));
                    break;
                case ConfigConnectionType.Horizontal:
                    SendParam(new SetSingle16x4TransmitterMessage(value));
                    break;
            }
        }

        /// <summary>
        /// Quadro emitter.
        /// </summary>
        public void SendQuadroTransmitter(int value)
        {
            switch (MainApplication.ConfigConnection.Type)
            {
                case ConfigConnectionType.Single:
                    SendParam(new SetQuadro8x4TransmitterMessage(value));
                    break;
                case ConfigConnectionType.Horizontal:
                    SendParam(new SetQuadro16x4TransmitterMessage(value));
                    break;
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// The replies arrive through the master and slave battery events.
        /// </summary>
        private void ReceiveBatteryStatus()
        {
            SendParam(new GetBatteryInfoMessage());
        }

        /// <summary>
        /// The common exit for single commands. It drops the message unless the status is
        /// Connected, and the null-conditional skips it once the engine has been cleared.
        /// </summary>
        private void SendParam(CommunicationShared.Message msg)
        {
            if (!IsConnected)
            {
                return;
            }

            _client?.PushMessage(msg);
        }

        /// <summary>
        /// Background worker for device status.
        /// </summary>
        private void StatusListenerOnDoWork(object sender, DoWorkEventArgs e)
        {
            // Slot 0 holds the master and slot 1 the slave; Single clears slot 1 so a slave from
            // an earlier config is not pinged.
            var connections = new Connection[2];
            var start = DateTime.Now;
            
            // One pass either polls the battery while connected or tries to connect; Connecting
            // counts as not connected, and Start ignores those calls.
            while (!_statusListener.CancellationPending)
            {
                if (IsConnected)
                {
                    // check battery status always
                    if ((DateTime.Now - start).TotalMilliseconds >= BATTERY_CHECK_TIME)
                    {
                        ReceiveBatteryStatus();
                        start = DateTime.Now;
                    }

                    Thread.Sleep(250);
                }
                else
                {
                    // The config is read fresh on each pass, so changes made elsewhere are picked
                    // up without restarting the worker.
                    var config = MainApplication.ConfigConnection;
                    switch (config.Type)
                    {
                        case ConfigConnectionType.Single:
                        {
                            // With no master configured, the worker waits one second and checks
                            // again.
                            if (config.Master == null)
                            {
                                Thread.Sleep(1000);
                                continue;
                            }

                            connections[0] = config.Master;
                            connections[1] = null;
                        }
                            break;
                        case ConfigConnectionType.Horizontal:
                        case ConfigConnectionType.Vertical:
                        {
                            if (config.Master == null || config.Slave == null)
                            {
                                Thread.Sleep(1000);
                                continue;
                            }

                            connections[0] = config.Master;
                            connections[1] = config.Slave;
                        }
                            break;
                    }

                    // Any device that does not answer the ping within 300 ms stops the scan and
                    // makes the worker wait five seconds.
                    var can = true;

                    foreach (var connection in connections)
                    {
                        if (connection == null)
                        {
                            continue;
                        }

                        // Name resolution and the ping block this worker thread, which is why this
                        // is done here and not on the UI thread.
                        if (!InetAddress.GetByName(connection.IP).IsReachable(300))
                        {
                            can = false;
                            break;
                        }

                        // DoTest writes Mac, Serial and Version into the Connection object itself;
                        // its return value is not used.
                        DoTest(connection);
                    }

                    // The config is stored with the identity fields just filled in before the
                    // session starts.
                    if (can)
                    {
                        AppSettings.ConnectionConfig = config;
                        Start(config.Type, connections[0], connections[1]);
                    }
                    else
                    {
                        Thread.Sleep(5000);
                    }
                }
            }
        }

        /// <summary>
        /// Device network connected event handler.
        /// </summary>
        /// <param name="connected">A Value indicating whenether connection was established.</param>
        private void DeviceOnNetworkConnectedEvent(bool connected)
        {
            // The status is set first because every Send call below, and the UI branch, checks
            // IsConnected; when connected is false they all do nothing and only the loading view
            // is hidden.
            _status = connected ? ConnectStatus.Connected : ConnectStatus.Idle;

            // Device settings are pushed in this order on each new session, ending with the
            // measurement state.
            ReceiveBatteryStatus(); // getting new battery status
            SendAmplification(AppSettings.DeviceAmplification); // set amplification
            SendLED(AppSettings.DeviceLED); // set LED
            SendVectorLength(AppSettings.VectorLengthLimit);
            SendConfig(MainApplication.CurrentConfig); // send configs
            SendConfig(MainApplication.ConfigAscan);
            SendMeasureState();

            _activity.RunOnUiThread(() =>
            {
                if (IsConnected)
                {
                    _activity.StatusBar.OnConnected();
                    ((ConnectionPage) _activity.PageContent.GetContent(PageContentType.Connection)).OnConnected();
                }

                _activity.HideLoading();
            });
        }

        /// <summary>
        /// Device network disconnected event handler.
        /// </summary>
        private void DeviceOnNetworkDisconnectedEvent()
        {
            // The status returns to Idle at once so the status worker can start a new session on
            // its next pass.
            _status = ConnectStatus.Idle;

            if (_client != null)
            {
                _client.NetworkConnectedEvent -= DeviceOnNetworkConnectedEvent;
                _client.NetworkDisconnectedEvent -= DeviceOnNetworkDisconnectedEvent;
                _client.AscanAnalysisFullDataReceivedEvent -= DeviceOnAscanDataReceivedEvent;
                _client.LinearDataReceivedEvent -= DeviceOnDataReceivedEvent; 
                _client.MatrixDataReceivedEvent -= DeviceOnDataReceivedEvent;
                _client.CollectingDataEvent -= DeviceOnStartCollectingDataEvent;
                _client.MasterBatteryInfoEvent -= DeviceOnMasterBatteryInfoEvent;
                _client.SlaveBatteryInfoEvent -= DeviceOnSlaveBatteryInfoEvent;
                _client.SensorCheckDataReadyEvent -= DeviceOnCheckDataReadyEvent;
                // The engine is disposed only after its handlers are detached, so a late event
                // does not reach this manager.
                _client.Dispose();
                _client = null;
            }

            // Stopping the stopwatch keeps a benchmark from counting time across the session that
            // has just ended.
            _debugWatcher.Stop(); // hide stopwatch

            _activity.RunOnUiThread(() =>
            {
                _activity.StatusBar.SetBattery(null, null); // hide battery status
                ((ConnectionPage) _activity.PageContent.GetContent(PageContentType.Connection)).OnDisconnected();
                _activity.HideLoading();
            });
        }

        /// <summary>
        /// Device data receive event handler for A-scan page.
        /// </summary>
        /// <param name="data">Received data</param>
        /// <remarks>You can see the length of the data in the ring buffer at the first 8192 bytes. The data of actual
        /// ascans is located shifted relative to the zero byte by the specified amount (8192 * (receiver - 1)).
        /// For example, quadroReceiver = 1 => shift = 8192 * (1 - 1) = 0 bytes. TransmitReceive = 4 => 8192 * (4 - 1) = 24576 bytes.</remarks>
        private void DeviceOnAscanDataReceivedEvent(short[] data)
        {
            // The receiver number starts at 1 and picks a block of 8192 bytes, which is 4096
            // shorts. Receiver 2 copies from byte offset 8192, that is shorts 4096 to 8191.
            var config = MainApplication.ConfigAscan;
            var temp = new short[4096];
            
            // BlockCopy counts in bytes, not elements, so an offset of 8192 bytes equals 4096
            // shorts.
            Buffer.BlockCopy(data, (config.Receiver - 1) * 8192, temp, 0, 8192);

            // The whole buffer is also converted to float and passed to the page with the copied
            // block.
            var length = data.Length;
            var result = new float[length];
            for (var i = 0; i < length; i++)
            {
                result[i] = data[i];
            }

            ((AscanPage) _activity.PageContent.GetContent(PageContentType.Ascan)).DoShot(result, temp);
        }

        /// <summary>
        /// Device data receive event handler for B-scan, 3D scan, Crack, Map pass.
        /// </summary>
        /// <param name="measureData">Received data</param>
        /// <param name="rawData">Received raw data</param>
        private void DeviceOnDataReceivedEvent(short[] measureData, short[] rawData)
        {
            // When benchmarking, the transfer time and rate are logged and passed to DoMeasure as
            // the start of the message shown to the user.
            var config = MainApplication.CurrentConfig;
            var benchmarkMessage = "";

            if (MainApplication.ConfigUI.DoBenchmark)
            {
                _debugWatcher.Stop();
                var time = _debugWatcher.ElapsedMilliseconds;
                // Only the Single connection has a packet-size formula; Horizontal and Vertical
                // leave the packet at 0, so they log a rate of 0.
                var processing = AppSettings.VectorLengthLimit * 2;
                var packet = 0;

                switch (MainApplication.ConfigConnection.Type)
                {
                    case ConfigConnectionType.Single:
                    {
                        // Uses integer division. With VectorLengthLimit 512, processing is 1024
                        // and the linear receive size is 6 × (7 × 1024 / 2 + 16) = 21600.
                        var masterReceive = _client.IsProcessedLinear
                            ? 6 * (7 * processing / 2 + 16)
                            : 6 * (32 * processing + 16);
                        var masterTransmit = _client.IsProcessedLinear
                            ? 7 * (4 * processing + 16)
                            : 7 * (32 * processing + 16);
                        // In Array mode the transmit part is added; with processing 1024 in linear
                        // mode that is 7 × (4 × 1024 + 16) = 28784, giving a packet of 50384.
                        packet = masterReceive +
                                 (config.MeasurementMode == ConfigMeasurementMode.Array ? masterTransmit : 32 * (32 * processing + 16));
                    }
                        break;
                    case ConfigConnectionType.Horizontal:
                        break;
                    case ConfigConnectionType.Vertical:
                        break;
                }

                // The rate is packet × 8 / 1048576 divided by the time in seconds. A time of 0 ms
                // makes the divisor zero.
                var log = $"{time} ms | {packet * 8 / 1048576f / (time / 1000f)} Mb/s";
                Log.Debug(log);
                benchmarkMessage = $"{benchmarkMessage}Connection:\r\n{log}";
            }

            // Both arrays are widened to float element by element, because DoMeasure and the pages
            // take float arrays.
            var rLength = rawData.Length;
            var rResult = new float[rLength];
            for (var i = 0; i < rLength; i++)
            {
                rResult[i] = rawData[i];
            }
            
            var mLength = measureData.Length;
            var mResult = new float[mLength];
            for (var i = 0; i < mLength; i++)
            {
                mResult[i] = measureData[i];
            }

            // Runs on the engine's event thread, so any wait inside DoMeasure holds up further
            // events.
            DoMeasure(mResult, rResult, benchmarkMessage);
        }

        /// <summary>
        /// Device notification of the beginning of data collection event handler.
        /// </summary>
        private void DeviceOnStartCollectingDataEvent()
        {
            // Modes not listed here get no sound and no loading view.
            switch (AppSettings.Mode)
            {
                case ModeOption.Bscan:
                case ModeOption.Crack:
                case ModeOption.Map:
                    if (AppSettings.DeviceSound)
                    {
                        GuiHelper.ClickSound(_activity);
                    }

                    if (MainApplication.ConfigUI.DoBenchmark)
                    {
                        _debugWatcher.Restart();
                    }

                    // A loading view is shown only for Matrix measurement; DoMeasure's default
                    // page branch hides it.
                    if (MainApplication.CurrentConfig.MeasurementMode == ConfigMeasurementMode.Matrix)
                    {
                        _activity.RunOnUiThread(() =>
                            _activity.ShowLoading(_activity.GetString(Resource.String.connection_loading_text)));
                    }

                    break;
                // The loading view shown for Setup is hidden when the self-check data arrives.
                case ModeOption.Setup:
                    _activity.RunOnUiThread(() =>
                        _activity.ShowLoading(_activity.GetString(Resource.String.connection_loading_text)));
                    break;
            }
        }

        /// <summary>
        /// Device master battery status receive event handler.
        /// </summary>
        /// <param name="info">Updated info</param>
        private void DeviceOnMasterBatteryInfoEvent(BatteryInfo info)
        {
            // When not connected, null is passed so the status bar hides the master battery.
            _activity.StatusBar.SetMasterBattery(IsConnected ? info : null);
        }

        /// <summary>
        /// Device slave battery status receive event handler.
        /// </summary>
        /// <param name="info">Updated info</param>
        private void DeviceOnSlaveBatteryInfoEvent(BatteryInfo info)
        {
            _activity.StatusBar.SetSlaveBattery(IsConnected ? info : null);
        }

        /// <summary>
        /// Device check data receive event handler.
        /// </summary>
        private void DeviceOnCheckDataReadyEvent(short[] data)
        {
            // The loading view is hidden before the size check, so it also goes away when the data
            // has an unexpected size.
            _activity.RunOnUiThread(() => _activity.HideLoading());
            
            // Only a buffer of exactly 5373952 shorts is accepted, which is the 1179648 reflection
            // values plus the 4194304 attenuation values.
            if (data.Length != 5373952)
            {
                return;
            }
            
            // The first 1179648 shorts are reflection values and the rest are attenuation values.
            var reflection = new short[1179648];
            var attenuation = new short[4194304];

            // Byte counts are element counts × 2, because BlockCopy works in bytes and each short
            // takes two.
            Buffer.BlockCopy(data, 0, reflection, 0, reflection.Length * 2);
            Buffer.BlockCopy(data, reflection.Length * 2, attenuation, 0, attenuation.Length * 2);

            ((ConnectionPage) _activity.PageContent.GetContent(PageContentType.Connection)).DoSelfcheck(reflection,
                attenuation);
        }


        /// <summary>
        /// Enumerates available connection states.
        /// </summary>
        protected enum ConnectStatus : int
        {
            /// <summary>
            /// Only Connected counts as connected; Connecting blocks new Start calls but not the
            /// worker's pings.
            /// </summary>
            Idle = 0,
            Connecting = 1,
            Connected = 2
        }

        #endregion

        #region Private static members

        /// <summary>
        /// Asks the device at the given IP for its signature and writes serial, MAC and version
        /// into the same object. It returns false, leaving the object unchanged, when the IP is
        /// null or empty or the request fails.
        /// </summary>
        public static bool DoTest(Connection value)
        {
            if (value == null || String.IsNullOrEmpty(value.IP))
            {
                return false;
            }

            var engine = new JalbetorNeoIdentityEngine();
            if (!engine.GetDeviceSignature(value.IP, out var serial, out var mac, out var version))
            {
                return false;
            }

            value.Mac = mac;
            value.Serial = serial;
            value.Version = version;
            return true;
        }

        /// <summary>
        /// Returns false for a null Connection or an empty IP; otherwise it returns what the
        /// identity engine's Show call returns for that IP.
        /// </summary>
        public static bool DoIdentify(Connection value)
        {
            if (value == null || String.IsNullOrEmpty(value.IP))
            {
                return false;
            }

            return new JalbetorNeoIdentityEngine().Show(value.IP);
        }

        #endregion

        #region Internal classes
        
        /// <summary>
        /// Derives from Java.Lang.Object so it can be carried in an Android Message's Obj field to
        /// the map thread.
        /// </summary>
        public class MapSaveItem : Java.Lang.Object
        {
            public MapShot Item;
            public float[] MeasureData;
            public float[] RawData;
            public float[] ReconstructedData;
        }

        /// <summary>
        /// Handler thread.
        /// </summary>
        internal class MapHandlerThread : HandlerThread
        {
            private readonly MainActivity _activity;
            private Handler _handler;
            /// <summary>
            /// Needs OnLooperPrepared to have run, because `_handler` is null until then.
            /// </summary>
            public bool HasSaveMessages => _handler.HasMessages(MapHandler.SAVE);

            /// <summary>
            /// Runs at background priority, so saving does not compete with the UI thread.
            /// </summary>
            public MapHandlerThread(MainActivity activity) :
                base("MapHandlerThread", (int) Android.OS.ThreadPriority.Background)
            {
                _activity = activity;
            }

            /// <summary>
            /// Called on the new thread once its looper is ready. A Handler made here with no
            /// looper argument binds to this thread's looper, so saves run on this thread.
            /// </summary>
            protected override void OnLooperPrepared()
            {
                _handler = new MapHandler();
            }

            public void AddSaveMessage(MapSaveItem item)
            {
                // The first queued save disables the sidebar and registers an idle handler. That
                // handler re-enables the sidebar once the save queue drains, and it is then
                // removed because it returns false.
                if (!HasSaveMessages)
                {
                    _activity.RunOnUiThread(() => { _activity.ActivateSidebar(false); });
                    Looper.Queue.AddIdleHandler(new MapIdleHandler(_activity));
                }

                // The item becomes the message object, and MapHandler casts it back when the
                // message is handled.
                _handler.ObtainMessage(MapHandler.SAVE, item).SendToTarget();
            }
        }

        /// <summary>
        /// Handles only the SAVE code and ignores any other.
        /// </summary>
        internal class MapHandler : Handler
        {
            public const int SAVE = 1;

            /// <summary>
            /// Each SAVE message writes one shot to the current map on the map thread, in the order
            /// the messages were queued.
            /// </summary>
            public override void HandleMessage(Android.OS.Message msg)
            {
                if (msg.What == SAVE)
                {
                    var item = (MapSaveItem) msg.Obj;
                    MainApplication.CurrentMap.SaveItem(item.Item, item.MeasureData, item.RawData,
                        item.ReconstructedData);
                }
            }
        }

        /// <summary>
        /// Registered by AddSaveMessage for each batch of saves.
        /// </summary>
        internal class MapIdleHandler : Java.Lang.Object, Android.OS.MessageQueue.IIdleHandler
        {
            private readonly MainActivity _activity;

            public MapIdleHandler(MainActivity activity)
            {
                _activity = activity;
            }

            /// <summary>
            /// Runs on the map thread when its queue goes idle and posts the re-enable to the UI
            /// thread. Returning false removes it after this one call.
            /// </summary>
            public bool QueueIdle()
            {
                _activity.RunOnUiThread(() => { _activity.ActivateSidebar(true); });

                return false;
            }
        }

        #endregion
    }
}
