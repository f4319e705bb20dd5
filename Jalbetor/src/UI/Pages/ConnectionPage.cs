/*
 * Builds and drives the device connection screen: a radio group picks the single, horizontal or
 * vertical layout, two ConnectionItem views show the configured master and slave, and a
 * pull-to-refresh list shows hosts found by probing a subnet. A scan runs on a thread-pool thread,
 * posts each reachable address to the list through RunOnUiThread, then tests the entries one by
 * one and copies each passing entry's version into the configured device with the same IP. Tapping
 * a list entry that has a MAC keeps it in _activeConnection and opens a popup whose buttons make
 * it master or slave or flash it. The handlers that change type, master or slave pass
 * MainApplication.ConfigConnection to Activity.ConnectionManager.OnConfigChanged. While a sensor
 * test dialog exists, DoSelfcheck scores 32 sensors from noise and signal arrays and updates the
 * dialog row by row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Net;
using Jalbetor.Adapters;
using Jalbetor.Classes;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;
using Exception = System.Exception;

namespace Jalbetor.UI.Pages {
    public class ConnectionPage : APage {
        #region Properties

        public override View TopBarContent => null;

        #endregion

        #region Fields

        private RadioLayout _typeGroup;
        private LinearLayout _configContainer;

        private ConnectionItem _config1;
        private ConnectionItem _config2;

        private SwipeRefreshLayout _listRefreshLayout;
        private ConnectionAdapter _listAdapter;
        private ListView _list;

        /// <summary>
        /// One popup is shared by all list rows; its buttons are found later by the resource ids
        /// given in InflatePopup_ItemAction.
        /// </summary>
        private PopupWindow _popup;

        /// <summary>
        /// The entry whose popup is open, or null; the popup buttons act on it and clear it, and
        /// ListOnItemClick compares a new tap against it so that a second tap on the same row only
        /// closes the popup.
        /// </summary>
        private Connection _activeConnection;

        /// <summary>
        /// Non-null from ConfigOnDoTest until the dialog's Hidden handler runs, so DoSelfcheck
        /// drops results that arrive after the dialog closes.
        /// </summary>
        private SensorTestDialog _sensorTestDialog;

        private SingleIconButton _refreshBtn;

        #endregion

        #region Constructors

        public ConnectionPage(Context context) : base(context) {
            // The views and adapter must exist before InitParams reads them and subscribes its
            // handlers.
            InitLayout();
            InitParams();
        }

        #endregion

        #region Methods

        private void InitLayout() {
            Inflate(Context, Resource.Layout.PageConnection, this);

            // весь контент в боковые стороны
            var topBar = FindViewById<ViewGroup>(Resource.Id.top_bar);
            var tbParams = (RelativeLayout.LayoutParams)topBar.LayoutParameters;
            // Each margin becomes negative whatever its sign in the layout: 12 and -12 both become
            // -12, so the bar extends past the page padding on the left, right and bottom.
            tbParams.LeftMargin = -System.Math.Abs(tbParams.LeftMargin);
            tbParams.RightMargin = -System.Math.Abs(tbParams.RightMargin);
            tbParams.BottomMargin = -System.Math.Abs(tbParams.BottomMargin);
            topBar.RequestLayout();

            _typeGroup = FindViewById<RadioLayout>(Resource.Id.group_connection_type);
            _configContainer = FindViewById<LinearLayout>(Resource.Id.connection_container);

            // The master view always comes first in the container and the slave second;
            // ApplyConfig feeds them config.Master and config.Slave.
            _config1 = new ConnectionItem(Context, DeviceConnectionState.Master);
            _config2 = new ConnectionItem(Context, DeviceConnectionState.Slave);

            _configContainer.AddView(_config1);
            _configContainer.AddView(_config2);

            _popup = new PopupWindow(Context) {
                AttachedInDecor = false,
                ContentView = InflatePopup_ItemAction()
            };

            _listRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.device_select_refresh_layout);
            _list = FindViewById<ListView>(Resource.Id.device_select_list);

            // подгрузка из конфига
            var config = MainApplication.ConfigConnection;
            // Until the first scan replaces the adapter, the list shows only the configured master
            // and slave, each passed through Connection.Copy.
            var devices = new List<Connection>();
            if (config.Master != null)
                devices.Add(Connection.Copy(config.Master));

            if (config.Slave != null)
                devices.Add(Connection.Copy(config.Slave));

            _listAdapter = new ConnectionAdapter(Context, devices);

            _refreshBtn = FindViewById<SingleIconButton>(Resource.Id.refresh);
        }

        private void InitParams() {
            // The two double-layout type buttons are enabled only in developer mode.
            OnDeveloperModeChanged(CoreLibrary.AppSettings.IsDeveloperEnabled);

            _typeGroup.AllowUncheck = false;
            // Check runs before CheckedChanged is subscribed below, so restoring the saved type
            // neither resets the A-scan settings nor notifies ConnectionManager.
            _typeGroup.Check(ConnectionTypeToId(MainApplication.ConfigConnection.Type));

            ApplyConfig(MainApplication.ConfigConnection);

            _list.Adapter = _listAdapter;
            _list.ChoiceMode = ChoiceMode.None;

            _typeGroup.CheckedChanged += TypeGroupOnCheckedChanged;

            _config1.Deleted += Config1OnDeleted;
            _config2.Deleted += Config2OnDeleted;

            _config1.DoTest += ConfigOnDoTest;
            _config2.DoTest += ConfigOnDoTest;

            _list.ItemClick += ListOnItemClick;
            _list.ItemLongClick += ListOnItemLongClick;

            _listRefreshLayout.Refresh += ListRefreshLayoutOnRefresh;

            // The button starts no scan while one is running, judged by the spinner flag that
            // RefreshList sets before it queues the work.
            _refreshBtn.Click += (a, b) => {
                if (_listRefreshLayout.Refreshing)
                    return;

                RefreshList();
            };
        }

        public override void OnPageSelected(PageContentType key) {
            // While the owner still shows this page nothing changes; on leaving it the popup
            // closes and the tapped entry is forgotten.
            if (Owner.CurrentItem == PageContentType.Connection)
                return;

            HidePopup();
            _activeConnection = null;
        }

        public void OnConfigChanged(ConnectionConfig config) {
            ApplyConfig(config);
        }

        public void OnConnected() {
            var config = MainApplication.ConfigConnection;
            if (config.Master != null)
                config.Master.IsOnline = true;

            // The slave is marked online only in the double layouts; in single mode a configured
            // slave keeps its previous IsOnline value.
            if (config.Slave != null && config.Type != ConfigConnectionType.Single)
                config.Slave.IsOnline = true;

            ApplyConfig(config);
        }

        public void OnDisconnected() {
            // Unlike OnConnected, both devices go offline whatever the layout type.
            var config = MainApplication.ConfigConnection;
            if (config.Master != null)
                config.Master.IsOnline = false;

            if (config.Slave != null)
                config.Slave.IsOnline = false;

            ApplyConfig(config);
        }

        public void OnDeveloperModeChanged(bool enabled) {
            var doubleHorizontal = FindViewById<SingleIconButton>(Resource.Id.type_double_horizontal);
            var doubleVertical = FindViewById<SingleIconButton>(Resource.Id.type_double_vertical);
            
            doubleHorizontal.Enabled = doubleVertical.Enabled = enabled;
        }

        public void DoSelfcheck(short[] noises, short[] signals) {
            if (_sensorTestDialog == null)
                return;

            var context = Activity;
            // One task runs for each sensor index 0 to 31 and posts its result back to the UI
            // thread; the null-conditional handles the dialog closing while tasks are still
            // running.
            Parallel.For(0, 32, index => {
                var (status, amplitude, probability) = ProcessSelfcheck(index, noises, signals);
                context.RunOnUiThread(() => _sensorTestDialog?.UpdateSensor(index, status, (int)amplitude, probability));
            });
        }

        public void RefreshList() {
            // The spinner is set before queueing, so the refresh button ignores clicks until the
            // scan clears it.
            _listRefreshLayout.Refreshing = true;
            ThreadPool.QueueUserWorkItem(PerformListLoading, this);
        }

        protected void NotifyListChanged() {
            _listAdapter.NotifyDataSetChanged();
        }

        protected void ApplyConfig(ConnectionConfig config) {
            _config1.Update(config.Master);
            _config2.Update(config.Slave);

            // The slave button is only updated while the popup is visible; ListOnItemClick sets it
            // again each time the popup opens.
            if (_popup.IsShowing)
                _popup.ContentView
                    .FindViewById(Resource.Id.action_set_slave)
                    .Enabled = config.Type != ConfigConnectionType.Single;
        }

        protected void ShowPopup(View view, int offsetX = 0, int offsetY = 0) {
            if (_popup.IsShowing)
                return;

            // Unspecified specs give the content its natural size, since MeasuredHeight is needed
            // below to place the popup before it is shown.
            _popup.ContentView.Measure(
                MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
                MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
            );

            var display = new Point();
            var service = Context.GetSystemService(Service.WindowService).JavaCast<IWindowManager>();
            service.DefaultDisplay.GetRealSize(display);

            var locs = new int[2];
            view.GetLocationOnScreen(locs);

            // ShowAsDropDown puts the popup under the row, and this offset centres it on the row.
            // Example: row top 1000, row height 100, popup height 300 gives offset -200, so the
            // popup spans 900 to 1200. On a screen 1100 tall that passes the bottom (1000 + 200 >
            // 1100), so the offset becomes -300 and the popup spans 800 to 1100, its bottom level
            // with the row's bottom. If centring would pass the top, the offset -100 puts the
            // popup's top level with the row's top.
            var offset = -(_popup.ContentView.MeasuredHeight + view.Height) / 2;
            // Despite the name, this holds the row's on-screen top (the y of the location).
            var width = locs[1];

            if (display.Y < (width + (_popup.ContentView.MeasuredHeight + view.Height) / 2f)
            ) // popup breaks the bottom margin, so align it above
                offset = -_popup.ContentView.MeasuredHeight;
            else if (0 > width - (_popup.ContentView.MeasuredHeight - view.Height) / 2f
            ) // popup breaks the top margin, so align it below
                offset = -view.Height;

            // offsetX is passed through unchanged; offsetY is added to the computed offset.
            _popup.ShowAsDropDown(view, offsetX, offset + offsetY, GravityFlags.NoGravity);
        }

        protected void HidePopup() {
            if (!_popup.IsShowing)
                return;

            _popup.Dismiss();
        }

        /// <summary>
        /// Runs on a pool thread in three phases: clear the list on the UI thread, probe hosts 2 to
        /// 255 under the scan prefix, then test each found entry after the UI thread has added all
        /// of them.
        /// </summary>
        private void PerformListLoading(object state) {
            // One event serves as a barrier twice; each time the worker blocks until an action
            // posted to the UI thread has run.
            var ev = new ManualResetEvent(false);
            var context = Activity;
            _activeConnection = null;

            context.RunOnUiThread(() => {
                HidePopup();

                // A fresh empty adapter replaces the old one, which drops the configured devices
                // and the previous scan's entries from the list.
                _listAdapter = new ConnectionAdapter(context, new List<Connection>());
                _list.Adapter = _listAdapter;

                ev.Set();
            });

            ev.WaitOne();
            // Reset rearms the event for the second barrier below.
            ev.Reset();

            var config = MainApplication.ConfigConnection;
            var prefix = AppSettings.DeviceScanPrefix;

            // Each address is the prefix followed by i, probed in parallel with a 100 ms
            // IsReachable timeout; only reachable hosts are added, in whatever order their probes
            // finish.
            Parallel.For(2, 256, i => {
                var ip = $"{prefix}{i}";
                var address = InetAddress.GetByName(ip);

                if (!address.IsReachable(100))
                    return;

                var connection = new Connection {
                    IP = ip
                };

                context.RunOnUiThread(() => {
                    _listAdapter.Add(connection);
                    NotifyListChanged();
                });
            });

            // Waits for the Adds queued with RunOnUiThread, so Count holds every entry.
            context.RunOnUiThread(() => ev.Set());
            ev.WaitOne();

            // Reading the adapter from the worker depends on the barrier above. Entries are tested
            // one at a time, and a passing entry's Version is copied to the configured device with
            // the same IP, if there is one.
            for (var i = 0; i < _listAdapter.Count; ++i) {
                var connection = _listAdapter.GetItem(i);
                if (ConnectionManager.DoTest(connection)) {
                    var device = config.DeviceByIp(connection.IP);
                    if (device != null)
                        device.Version = connection.Version;
                }

                // The list is redrawn after every test, passed or not, so results appear as each
                // test ends.
                context.RunOnUiThread(NotifyListChanged);
            }

            // Clearing the spinner lets the refresh button start a scan again.
            context.RunOnUiThread(() => _listRefreshLayout.Refreshing = false);
        }

        private void DoIdentify(Connection item) {
            // включение и выключение диодов, просто проверка
            ThreadPool.QueueUserWorkItem(a => {
                ConnectionManager.DoIdentify(item);
            });
        }

        /// <summary>
        /// The ids given here let ApplyConfig and ListOnItemClick find the slave button through the
        /// popup's ContentView.
        /// </summary>
        private ViewGroup InflatePopup_ItemAction() {
            var indent = Resources.GetDimensionPixelSize(Resource.Dimension.popup_indent);
            var indentx2 = Resources.GetDimensionPixelSize(Resource.Dimension.popup_indent_x2);
            
            var layout = new TabsLayout(Context);

            layout.SetBackgroundColor(new Color(Context.GetColor(Resource.Color.action_bar_color)));
            layout.SetPadding(indent, indentx2, indent, indentx2);

            var btnSetMaster = new SingleIconButton(Context) {
                Id = Resource.Id.action_set_master
            };
            
            btnSetMaster.SetIcon(Resource.Drawable.icon_master);
            btnSetMaster.Click += MasterBtnOnClick;

            var btnSetSlave = new SingleIconButton(Context) {
                Id = Resource.Id.action_set_slave
            };
            
            btnSetSlave.SetIcon(Resource.Drawable.icon_slave);
            btnSetSlave.Click += SlaveBtnOnClick;

            var btnIdent = new SingleIconButton(Context) {
                Id = Resource.Id.action_doindent
            };
            
            btnIdent.SetIcon(Resource.Drawable.icon_indent);
            btnIdent.Click += IdentBtnOnClick;

            layout.AddView(btnSetMaster);
            layout.AddView(btnSetSlave);
            layout.AddView(btnIdent);
            
            return layout;
        }

        /// <summary>
        /// Unknown types fall back to the single-layout button, and IdToConnectionType falls back
        /// to Single in the same way, so the two mappings agree.
        /// </summary>
        private static int ConnectionTypeToId(ConfigConnectionType type) {
            switch (type) {
                case ConfigConnectionType.Single: return Resource.Id.type_single;
                case ConfigConnectionType.Horizontal: return Resource.Id.type_double_horizontal;
                case ConfigConnectionType.Vertical: return Resource.Id.type_double_vertical;

                default: return Resource.Id.type_single;
            }
        }

        private static ConfigConnectionType IdToConnectionType(int id) {
            switch (id) {
                case Resource.Id.type_single: return ConfigConnectionType.Single;
                case Resource.Id.type_double_horizontal: return ConfigConnectionType.Horizontal;
                case Resource.Id.type_double_vertical: return ConfigConnectionType.Vertical;

                default: return ConfigConnectionType.Single;
            }
        }

        /// <summary>
        /// Treats the 32 indexes as a grid of 8 columns by 4 rows: index 13 gives row j = 1 and
        /// column i = 5. For each of the up to eight in-grid neighbours it correlates the start of
        /// the two signal blocks between the sensor and that neighbour. It keeps the noise and
        /// signal energy of the neighbour with the highest correlation, and the sensor passes if
        /// that correlation and the derived amplitude are both high enough.
        /// </summary>
        private static (bool status, float amplitude, float probability) ProcessSelfcheck(int index, short[] noises, short[] signals) {
            // индекс датчика в массиве данных, [индекс эксперимента (splay), индекс датчика, просто массив нашего конфига]
            var origin = index;
            var j = index / 8;
            var i = origin - j * 8;

            // Starting at zero means only a neighbour with positive correlation is stored.
            var minProbability = 0f;

            var minError = 0f;
            var maxAmplitude = 0f;
            
            // цикл по соседям
            for (var c = i - 1; c <= i + 1; c++)
            for (var r = j - 1; r <= j + 1; r++) {
                // добавил проверку на непопадание в пределы - просто пропускам такое, неактуально
                if (c < 0 || 8 <= c)
                    continue;

                if (r < 0 || 4 <= r)
                    continue;

                if (c == i && r == j)
                    continue;

                // Reverses the grid split: row 1, column 4 gives 12.
                var neighbourIndex = r * 8 + c;

                var from = new short[4096];
                // signals holds 32 x 32 blocks of 4096 shorts, where block origin*32+neighbour
                // runs from origin to neighbour and the next copy reads the reverse direction;
                // BlockCopy offsets count bytes, hence the sizeof(short) factor.
                Buffer.BlockCopy(signals, (origin * 32 + neighbourIndex) * 4096 * sizeof(short), from, 0, sizeof(short) * 4096);

                var to = new short[4096];
                Buffer.BlockCopy(signals, (neighbourIndex * 32 + origin) * 4096 * sizeof(short), to, 0, sizeof(short) * 4096);

                var fromN = new short[4096];
                // Noise blocks are read one per sensor index, counted from block 128.
                Buffer.BlockCopy(noises, (128 + origin) * 4096 * sizeof(short), fromN, 0, sizeof(short) * 4096);

                var toN = new short[4096];
                Buffer.BlockCopy(noises, (128 + neighbourIndex) * 4096 * sizeof(short), toN, 0, sizeof(short) * 4096);

                // при подаче импульса от датчика origin в датчик neighbour, надо сравнить полученный сигнал и шумы
                var valueX = 0f;
                var valueY = 0f;

                // раньше мы считали коэффициенты, тут проще использовать уже готовый алгоритм coef из скрипта
                for (var k = 0; k <= 150; ++k) {
                    valueX += from[k];
                    valueY += to[k];
                }

                valueX /= 150f;
                valueY /= 150f;

                var valueA = 0f;
                var valueB = 0f;

                var valueC = 0f;

                var valueN = 0f;
                var valueS = 0f;

                // valueA is the cross sum and valueB and valueC the self sums of the two
                // mean-removed blocks, so prob below is their Pearson correlation, between -1 and
                // 1. valueN and valueS add the raw squared noise and the raw squared signal of
                // both directions.
                for (var k = 0; k <= 150; k++) {
                    var sigA = from[k] - valueX;
                    var sigB = to[k] - valueY;

                    valueA += sigA * sigB;
                    valueB += sigA * sigA;
                    valueC += sigB * sigB;

                    valueN += fromN[k] * fromN[k] + toN[k] * toN[k];
                    valueS += from[k] * from[k] + to[k] * to[k];
                }

                var prob = valueA / (float)System.Math.Sqrt(valueB * valueC);
                // A later neighbour replaces the stored one only when its correlation is strictly
                // higher; on a tie the neighbour met first, going column by column, is kept.
                if (minProbability < prob) {
                    minProbability = prob; // вероятность близости двух пробок
                    minError = valueN; // сумма шумов
                    maxAmplitude = valueS; // сумма сигналов
                }
            }

            // The ratio of signal energy to noise energy for the best-correlated neighbour,
            // converted by MathHelper.AmplitudeToDecibel.
            var minAmplitude = MathHelper.AmplitudeToDecibel(maxAmplitude / minError); // как-то коэффициент считается с амплитуды

            // Passing needs a correlation of at least 0.9 and a converted value of at least 14:
            // 0.95 and 20 pass, 0.95 and 10 fail, 0.85 and 20 fail.
            return (minProbability >= 0.9f && minAmplitude >= 14, minAmplitude, minProbability);
        }

        #endregion

        #region EventHandlers

        private void TypeGroupOnCheckedChanged(int checkedId) {
            // The old type is read before the config is overwritten, so the A-scan receiver and
            // transmitter values are reset to 1 only when the layout really changes.
            var type = MainApplication.ConfigConnection.Type;

            var config = MainApplication.ConfigConnection;
            config.Type = IdToConnectionType(checkedId);

            if (type != config.Type)
            {
                var c = MainApplication.ConfigAscan;
                c.Receiver = 1;
                c.SingleTransmitter = 1;
                c.QuadroTransmitter = 1;
            }        
                    
            Activity.ConnectionManager.OnConfigChanged(config);
        }

        private void Config1OnDeleted() {
            // Removes only the master; the slave stays, and ConnectionManager receives the updated
            // config.
            var config = MainApplication.ConfigConnection;
            config.Master = null;

            Activity.ConnectionManager.OnConfigChanged(config);
        }

        private void Config2OnDeleted() {
            var config = MainApplication.ConfigConnection;
            config.Slave = null;

            Activity.ConnectionManager.OnConfigChanged(config);
        }

        private void ConfigOnDoTest(DeviceConnectionState state) {
            // Each call makes a new dialog in place of any earlier one. Showing it sends the
            // self-check request for the tapped item's role; hiding it sends the measure state and
            // clears the field. Without a connection the dialog is created but not shown.
            var builder = new SensorTestDialog.Builder(Activity);
            builder.SetCancelable(true);

            _sensorTestDialog = builder.Create(false);
            _sensorTestDialog.Shown += () => { Activity.ConnectionManager.SendSelfcheck(state); };
            _sensorTestDialog.Hidden += () => {
                Activity.ConnectionManager.SendMeasureState();
                _sensorTestDialog = null;
            };

            if (Activity.ConnectionManager.IsConnected)
                _sensorTestDialog.Show();
        }

        private void ListRefreshLayoutOnRefresh(object sender, EventArgs e) {
            // A pull-to-refresh already shows the spinner, so the scan is queued directly, without
            // RefreshList.
            ThreadPool.QueueUserWorkItem(PerformListLoading, this);
        }

        private void ListOnItemClick(object sender, AdapterView.ItemClickEventArgs e) {
            GuiHelper.Vibrate(Context);
            if (AppSettings.Sound)
                GuiHelper.ClickSound(Context);

            HidePopup();

            // recent holds the entry that had the popup open before _activeConnection is cleared,
            // so a repeated tap on it just closes the popup.
            var recent = Connection.Copy(_activeConnection);
            _activeConnection = null;

            var connection = _listAdapter.GetItem(e.Position);
            if (connection.Equals(recent))
                return;

            // Entries without a MAC open no popup.
            if (string.IsNullOrEmpty(connection.Mac))
                return;

            var config = MainApplication.ConfigConnection;
            _activeConnection = Connection.Copy(connection);

            _popup.ContentView
                .FindViewById(Resource.Id.action_set_slave)
                .Enabled = config.Type != ConfigConnectionType.Single;

            var margin = Resources.GetDimensionPixelSize(Resource.Dimension.right_panel_width);
            var ind = Resources.GetDimensionPixelSize(Resource.Dimension.popup_indent);
            
            // The default is one indent. A right-handed layout moves the popup left by the panel
            // width plus two indents; a left-handed one moves it right by the panel width less one
            // indent. With width 200 and indent 8 this gives -216 or 192.
            var offsetX = ind;

            switch (AppSettings.Layout) {
                case ConfigLayout.RightHanded:
                    offsetX = -(margin + 2 * ind);
                    break;
                case ConfigLayout.LeftHanded:
                    offsetX = margin - ind;
                    break;
            }

            ShowPopup(e.View, offsetX);
        }

        /// <summary>
        /// A long click skips the popup and flashes the device directly, needing only an IP.
        /// </summary>
        private void ListOnItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e) {
            GuiHelper.Vibrate(Context);
            HidePopup();
            _activeConnection = null;

            var connection = _listAdapter.GetItem(e.Position);
            if (string.IsNullOrEmpty(connection.IP))
                return;

            DoIdentify(connection);
        }

        private void IdentBtnOnClick(object sender, EventArgs e) {
            HidePopup();

            // The copy is made before _activeConnection is cleared, and that copy is what the pool
            // thread uses.
            DoIdentify(Connection.Copy(_activeConnection));
            _activeConnection = null;
        }

        /// <summary>
        /// A device holds only one role: making the current slave master clears the slave first,
        /// and choosing the current master again changes nothing and sends no update.
        /// </summary>
        private void MasterBtnOnClick(object sender, EventArgs e) {
            HidePopup();

            if (_activeConnection == null)
                return;

            var device = Connection.Copy(_activeConnection);
            _activeConnection = null;

            var config = MainApplication.ConfigConnection;
            if (device.Equals(config.Master))
                return;

            if (device.Equals(config.Slave))
                config.Slave = null;

            config.Master = device;

            Activity.ConnectionManager.OnConfigChanged(config);
        }

        /// <summary>
        /// Mirrors MasterBtnOnClick with the roles swapped: the current master is cleared if it
        /// becomes slave.
        /// </summary>
        private void SlaveBtnOnClick(object sender, EventArgs e) {
            HidePopup();

            if (_activeConnection == null)
                return;

            var device = Connection.Copy(_activeConnection);
            _activeConnection = null;

            var config = MainApplication.ConfigConnection;
            if (device.Equals(config.Slave))
                return;

            if (device.Equals(config.Master))
                config.Master = null;

            config.Slave = device;

            Activity.ConnectionManager.OnConfigChanged(config);
        }

        #endregion
    }
}
