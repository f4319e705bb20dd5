/*
 * Shows a settings sidebar whose widgets mirror application-wide settings and the current
 * measurement configuration, and sends every user change on to Activity.ConfigManager. The
 * constructor inflates the layout and looks up the widgets, then fills them from AppSettings,
 * MainApplication.ConfigUI and the current config before any change handlers are attached. When
 * the mode, B-scan, crack or map changes, the per-mode widgets are refilled while their handlers
 * are detached, and the handlers are then attached again. Clicking the version label seven times
 * with gaps under two seconds toggles developer mode, and that mode decides which extra widgets
 * are visible.
 */
using System;
using System.Timers;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;

namespace Jalbetor.UI.Sidebars
{
    /// <summary>
    /// Сайдбар с панелью конфигурации системы
    /// </summary>
    public class ConfigSystemSidebar : ASidebar
    {
        /// <summary>
        /// Time in milliseconds allowed between version clicks. Each click restarts the timer, so a
        /// pause longer than 2000 ms after the latest click sets the count back to zero.
        /// </summary>
        private const int DEVELOPER_RESET_DELAY = 2000;
        /// <summary>
        /// Clicks needed to toggle developer mode. For example, six quick clicks followed by a 2.5
        /// s pause reset the count to 0, and seven more quick clicks are then needed.
        /// </summary>
        private const int MAX_DEVELOPER_CLICKS = 7;
        
        /// <summary>
        /// Raised by each version click and set back to zero either on the seventh click or when
        /// the reset timer fires.
        /// </summary>
        private int _developerClicks;
        /// <summary>
        /// One-shot timer; it fires once per Start and then waits for the next click to start it
        /// again.
        /// </summary>
        private Timer _developerClicksResetTimer;
        
        /// <summary>
        /// These widgets hold application-wide settings and are filled only in InitParams;
        /// ApplyConfig never touches them.
        /// </summary>
        private CollectionSelect _unitWidget;
        private CollectionSelect _languageWidget;
        private CollectionSelect _layoutWidget;
        private Switcher _deviceLedWidget;
        private Switcher _deviceSoundWidget;
        private Switcher _deviceAmplificationWidget;
        private Switcher _soundWidget;
        /// <summary>
        /// Together with _cursorTypeWidget and _matrixQualityWidget, this widget takes its value
        /// from a measurement config and is refilled by ApplyConfig whenever the mode, B-scan,
        /// crack or map changes.
        /// </summary>
        private CollectionSelect _ascanModeWidget;
        private CollectionSelect _cursorTypeWidget;
        private CollectionSelect _vectorLengthWidget;
        /// <summary>
        /// Shows the app version and also acts as the click target that toggles developer mode.
        /// </summary>
        private TextWidget _versionWidget;
        // developer
        private CollectionSelect _matrixQualityWidget;
        /// <summary>
        /// These switches are visible only while developer mode is on; see OnDeveloperModeChanged.
        /// </summary>
        private Switcher _emulateDataWidget;
        private Switcher _doBenchmarkWidget;
        private Switcher _reconstructDataWidget;
        // flags
        private bool _listenersAttached;

        /// <summary>
        /// InitLayout must run first, because InitParams dereferences the widget fields that
        /// InitLayout assigns.
        /// </summary>
        public ConfigSystemSidebar(Context context) : base(context)
        {
            InitLayout();
            InitParams();
        }

        /// <summary>
        /// Инициализация визуальной составляющей виджета
        /// </summary>
        private void InitLayout()
        {
            // Inflates the layout into this view, so the FindViewById calls below search the
            // sidebar's own children.
            Inflate(Context, Resource.Layout.system_config_sidebar, this);
            // ui
            _unitWidget = FindViewById<CollectionSelect>(Resource.Id.unit_widget);
            _languageWidget = FindViewById<CollectionSelect>(Resource.Id.language_widget);
            _layoutWidget = FindViewById<CollectionSelect>(Resource.Id.layout_widget);
            _soundWidget = FindViewById<Switcher>(Resource.Id.sound_widget);
            _deviceLedWidget = FindViewById<Switcher>(Resource.Id.device_led_widget);
            _deviceSoundWidget = FindViewById<Switcher>(Resource.Id.device_sounds_widget);
            _deviceAmplificationWidget = FindViewById<Switcher>(Resource.Id.device_amplification_widget);
            // device
            _ascanModeWidget = FindViewById<CollectionSelect>(Resource.Id.ascan_mode_widget);
            _cursorTypeWidget = FindViewById<CollectionSelect>(Resource.Id.cursor_type_widget);
            _vectorLengthWidget = FindViewById<CollectionSelect>(Resource.Id.vector_length_widget);
            // version
            _versionWidget = FindViewById<TextWidget>(Resource.Id.version_widget);
            // developer
            _matrixQualityWidget = FindViewById<CollectionSelect>(Resource.Id.matrix_quality_widget);
            _emulateDataWidget = FindViewById<Switcher>(Resource.Id.emulate_data_widget);
            _doBenchmarkWidget = FindViewById<Switcher>(Resource.Id.do_benchmark_widget);
            _reconstructDataWidget = FindViewById<Switcher>(Resource.Id.reconstruct_data_widget);
        }
        
        /// <summary>
        /// Инициализация параметров виджетов
        /// </summary>
        private void InitParams()
        {
            // With AutoReset set to false, Elapsed fires once, 2000 ms after the latest Start.
            _developerClicksResetTimer = new Timer(DEVELOPER_RESET_DELAY)
                { AutoReset = false };
            _developerClicksResetTimer.Elapsed += DeveloperClicksResetTimerOnElapsed;
            // ui
            var ui = MainApplication.ConfigUI;
            // Widget values are set before AddWidgetsEventListener runs, so this initial fill is
            // not forwarded to ConfigManager.
            _emulateDataWidget.Checked = ui.EmulateData;
            _doBenchmarkWidget.Checked = ui.DoBenchmark;
            _reconstructDataWidget.Checked = AppSettings.SaveReconstructedData;
            // Selection keys are enum values written as integer strings, and the handlers turn
            // them back with int.Parse, so both sides must use this same format.
            _unitWidget.SelectedKey = ((int) CoreLibrary.AppSettings.Unit).ToString();
            // The language key is the locale string itself, and LanguageWidgetOnSelectedChanged
            // passes it on unchanged.
            _languageWidget.SelectedKey = CoreLibrary.Utils.LocaleHelper.Language;
            _layoutWidget.SelectedKey = ((int) AppSettings.Layout).ToString();
            // The vector length key is the plain integer limit, not an enum value.
            _vectorLengthWidget.SelectedKey = AppSettings.VectorLengthLimit.ToString();
            _soundWidget.Checked = AppSettings.Sound;
            _deviceLedWidget.Checked = AppSettings.DeviceLED;
            _deviceSoundWidget.Checked = AppSettings.DeviceSound;
            _deviceAmplificationWidget.Checked = AppSettings.DeviceAmplification;
            _versionWidget.Text = AppSettings.GetCurrentVersion(Context);
            // device
            ApplyConfig(MainApplication.CurrentConfig);
            // apply
            OnMeasureUnitChanged(CoreLibrary.AppSettings.Unit);
            // Shows or hides the developer-only widgets to match the stored flag, once all their
            // values have been set.
            OnDeveloperModeChanged(CoreLibrary.AppSettings.IsDeveloperEnabled);
            // establish event handlers
            AddWidgetsEventListener();
            // Subscribed outside Add/RemoveWidgetsEventListener, so reloading the config never
            // detaches the click counting.
            _versionWidget.Click += VersionWidgetOnClick;
        }

        public override void OnModeChanged(ModeOption mode)
        {
            // Handlers are detached while ApplyConfig writes values from code, so those writes do
            // not reach ConfigManager as if the user had made them; reattaching afterwards
            // restores handling of user input.
            RemoveWidgetsEventListener();
            ApplyConfig(MainApplication.CurrentConfig);
            AddWidgetsEventListener();
        }

        public override void OnBscanChanged()
        {
            RemoveWidgetsEventListener();
            // Same detach, apply, reattach sequence as OnModeChanged, but it reads the config of
            // the current B-scan instead of MainApplication.CurrentConfig.
            ApplyConfig(MainApplication.CurrentBscan.Config);
            AddWidgetsEventListener();
        }

        public override void OnCrackChanged()
        {
            RemoveWidgetsEventListener();
            // Reads the current crack's config and follows the same detach, apply, reattach order.
            ApplyConfig(MainApplication.CurrentCrack.Config);
            AddWidgetsEventListener();
        }

        public override void OnMapChanged()
        {
            RemoveWidgetsEventListener();
            // Reads the current map's config and follows the same detach, apply, reattach order.
            ApplyConfig(MainApplication.CurrentMap.Config);
            AddWidgetsEventListener();
        }

        /// <summary>
        /// Реакция на изменение режима измерений
        /// </summary>
        /// <param name="mode">Метод измерений</param>
        public void OnMeasurementModeChanged(Jalbetor.Ogl.Compute.ConfigMeasurementMode mode)
        {
            // Both conditions must hold. If "MatrixQuality" is enabled but the mode is not Matrix,
            // the widget is disabled; it is still filled by ApplyConfig and can become visible in
            // developer mode.
            _matrixQualityWidget.Enabled = ConfigManager.IsEnabledConfig("MatrixQuality", null) &&
                mode == Jalbetor.Ogl.Compute.ConfigMeasurementMode.Matrix;
        }
        
        /// <summary>
        /// Реакция на измение отладочного режима
        /// </summary>
        /// <param name="enabled">Режим включен</param>
        public void OnDeveloperModeChanged(bool enabled)
        {
            // формируем состояние View
            var state = enabled ? ViewStates.Visible : ViewStates.Gone;
            // применяем состояние
            _matrixQualityWidget.Visibility = state;
            _emulateDataWidget.Visibility = state;
            _doBenchmarkWidget.Visibility = state;
            _reconstructDataWidget.Visibility = state;
            // Device amplification and vector length are set up with the regular widgets but are
            // also hidden when developer mode is off.
            _deviceAmplificationWidget.Visibility = state;
            _vectorLengthWidget.Visibility = state;
        }
        
        /// <summary>
        /// Применить параметры конфигурации в элементы интерфейса
        /// </summary>
        /// <param name="config">Конфигурация режима измерения</param>
        protected void ApplyConfig(Classes.BscanConfig config)
        {
            // Keys are the integer values of the config enums, matching the int.Parse casts in the
            // selection handlers.
            _ascanModeWidget.SelectedKey = ((int) config.AscanMode).ToString();
            _cursorTypeWidget.SelectedKey = ((int) config.CursorType).ToString();
            _matrixQualityWidget.SelectedKey = ((int)config.MatrixQuality).ToString();
            // toggle state
            _ascanModeWidget.Enabled = ConfigManager.IsEnabledConfig("AscanMode", null);
            // Recomputes whether matrix quality can be chosen for this config's measurement mode.
            OnMeasurementModeChanged(config.MeasurementMode);
        }
        
        /// <summary>
        /// Добавить обработку событий о виджетов
        /// </summary>
        private void AddWidgetsEventListener()
        {
            // This guard stops the handlers from being added twice, which with += would call each
            // ConfigManager method twice per change.
            if (_listenersAttached) return;
            
            _layoutWidget.SelectedChanged += LayoutWidgetOnSelectedChanged;
            _languageWidget.SelectedChanged += LanguageWidgetOnSelectedChanged;
            _unitWidget.SelectedChanged += UnitWidgetOnSelectedChanged;
            _soundWidget.CheckedChanged += SoundSwitchOnCheckedChanged;
            _deviceLedWidget.CheckedChanged += DeviceLedSwitchOnCheckedChanged;
            _deviceSoundWidget.CheckedChanged += DeviceSoundSwitchOnCheckedChanged;
            _deviceAmplificationWidget.CheckedChanged += DeviceAmplificationSwitchOnCheckedChanged;
            _ascanModeWidget.SelectedChanged += AscanModeWidgetOnSelectedChanged;
            _cursorTypeWidget.SelectedChanged += CursorTypeWidgetOnSelectedChanged;
            _vectorLengthWidget.SelectedChanged += VectorLengthWidgetOnSelectedChanged;
            _matrixQualityWidget.SelectedChanged += MatrixQualityWidgetOnSelectedChanged;
            _emulateDataWidget.CheckedChanged += EmulateDataSwitchOnCheckedChanged;
            _doBenchmarkWidget.CheckedChanged += DoBenchmarkSwitchOnCheckedChanged;
            _reconstructDataWidget.CheckedChanged += ReconstructDataSwitchOnCheckedChanged;
            // The flag is set only after every subscription is in place, and
            // RemoveWidgetsEventListener checks it.
            _listenersAttached = true;
        }
        
        /// <summary>
        /// Убрать обрабработку событий о виджетов
        /// </summary>
        private void RemoveWidgetsEventListener()
        {
            // Without the flag, unsubscribing is skipped, which keeps repeated detach calls
            // harmless.
            if (!_listenersAttached) return;
            
            _layoutWidget.SelectedChanged -= LayoutWidgetOnSelectedChanged;
            _languageWidget.SelectedChanged -= LanguageWidgetOnSelectedChanged;
            _unitWidget.SelectedChanged -= UnitWidgetOnSelectedChanged;
            _soundWidget.CheckedChanged -= SoundSwitchOnCheckedChanged;
            _deviceLedWidget.CheckedChanged -= DeviceLedSwitchOnCheckedChanged;
            _deviceSoundWidget.CheckedChanged -= DeviceSoundSwitchOnCheckedChanged;
            _deviceAmplificationWidget.CheckedChanged -= DeviceAmplificationSwitchOnCheckedChanged;
            _ascanModeWidget.SelectedChanged -= AscanModeWidgetOnSelectedChanged;
            _cursorTypeWidget.SelectedChanged -= CursorTypeWidgetOnSelectedChanged;
            _vectorLengthWidget.SelectedChanged -= VectorLengthWidgetOnSelectedChanged;
            _matrixQualityWidget.SelectedChanged -= MatrixQualityWidgetOnSelectedChanged;
            _emulateDataWidget.CheckedChanged -= EmulateDataSwitchOnCheckedChanged;
            _doBenchmarkWidget.CheckedChanged -= DoBenchmarkSwitchOnCheckedChanged;
            _reconstructDataWidget.CheckedChanged -= ReconstructDataSwitchOnCheckedChanged;
            // This subscription list must match AddWidgetsEventListener one for one; a handler
            // left off here would stay attached while ApplyConfig runs.
            _listenersAttached = false;
        }

        #region Callbacks

        /// <summary>
        /// Сброс кол-ва нажатий в отладочном режиме
        /// </summary>
        /// <param name="sender">Объект генерирующий событие</param>
        /// <param name="e">Аргументы события</param>
        private void DeveloperClicksResetTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            // Runs when no further version click arrives within DEVELOPER_RESET_DELAY of the
            // latest click.
            _developerClicks = 0;
        }
        
        /// <summary>
        /// Переключение режима отладки
        /// (кол-во нажатий достаточное)
        /// </summary>
        /// <param name="sender">Объект генерирующий событие</param>
        /// <param name="e">Аргументы события</param>
        private void VersionWidgetOnClick(object sender, EventArgs e)
        {
            // stop reset timer
            _developerClicksResetTimer.Stop();
            // increment clicks
            _developerClicks++;
            // set developer mode
            if (_developerClicks >= MAX_DEVELOPER_CLICKS)
            {
                // The counter is reset before toggling, so the next toggle again needs a full
                // seven clicks.
                _developerClicks = 0;
                // The sidebar only asks ConfigManager to toggle the mode; it changes no widget
                // visibility itself here.
                Activity.ConfigManager.ToggleDeveloperMode(Activity);
            }
            // restart timer
            _developerClicksResetTimer.Start();
        }
        
        /// <summary>
        /// Обработка события выбора строки из виджета единиц измерений
        /// </summary>
        /// <param name="key">Ключ выбранной строки</param>
        private void UnitWidgetOnSelectedChanged(string key)
        {
            // Turns the integer key back into the MeasureUnit value written in InitParams.
            Activity.ConfigManager.OnAppUnitChanged((CoreLibrary.MeasureUnit) int.Parse(key));
        }
        
        /// <summary>
        /// Обработка события выбора строки из виджета языков
        /// </summary>
        /// <param name="key">Ключ выбранной строки</param>
        private void LanguageWidgetOnSelectedChanged(string key)
        {
            // Passes the locale key through unchanged.
            Activity.ConfigManager.OnAppLanguageChanged(key);
        }

        /// <summary>
        /// Обработка события выбора строки из виджета лейаутов
        /// </summary>
        /// <param name="key">Ключ выбранной строки</param>
        private void LayoutWidgetOnSelectedChanged(string key)
        {
            // Parses the key into a ConfigLayout value, matching the (int) AppSettings.Layout key
            // written in InitParams.
            Activity.ConfigManager.OnAppLayoutChanged((ConfigLayout) int.Parse(key));
        }
        
        /// <summary>
        /// Обработка события работы виджета звука приложения
        /// </summary>
        /// <param name="val">Вкл/выкл</param>
        private void SoundSwitchOnCheckedChanged(bool val)
        {
            // Each switch handler passes the new checked state straight to its matching
            // ConfigManager method.
            Activity.ConfigManager.OnAppSoundChanged(val);
        }
        
        /// <summary>
        /// Обработка события работы виджета звука дефектоскопа
        /// </summary>
        /// <param name="val">Вкл/выкл</param>
        private void DeviceSoundSwitchOnCheckedChanged(bool val)
        {
            // Forwards the device sound state to ConfigManager.
            Activity.ConfigManager.OnDeviceSoundChanged(val);
        }
        
        /// <summary>
        /// Обработка события работы виджета управления экраном дефектоскопа
        /// </summary>
        /// <param name="val">Вкл/выкл</param>
        private void DeviceLedSwitchOnCheckedChanged(bool val)
        {
            // Forwards the device LED state to ConfigManager.
            Activity.ConfigManager.OnDeviceLedChanged(val);
        }
        
        /// <summary>
        /// Обработка события работы виджета усиления дефектоскопа
        /// </summary>
        /// <param name="val">Вкл/выкл</param>
        private void DeviceAmplificationSwitchOnCheckedChanged(bool val)
        {
            // Forwards the device amplification state to ConfigManager.
            Activity.ConfigManager.OnDeviceAmplificationChanged(val);
        }
        
        /// <summary>
        /// Обработка события выбора строки из виджета режимов A-скана
        /// </summary>
        /// <param name="key">Ключ выбранной строки</param>
        private void AscanModeWidgetOnSelectedChanged(string key)
        {
            // Parses the key into a ConfigAscanEnum value, the same integer form that ApplyConfig
            // writes from config.AscanMode.
            Activity.ConfigManager.OnAscanModeChanged((ConfigAscanEnum) int.Parse(key));
        }
        
        /// <summary>
        /// Обработка события выбора строки из виджета типа курсоров
        /// </summary>
        /// <param name="key">Ключ выбранной строки</param>
        private void CursorTypeWidgetOnSelectedChanged(string key)
        {
            // Parses the key into a ConfigCursorType value, the same integer form that ApplyConfig
            // writes from config.CursorType.
            Activity.ConfigManager.OnCursorTypeChanged((ConfigCursorType) int.Parse(key));
        }

        /// <summary>
        /// Unlike the other selection handlers, the parsed number is passed on as a plain int, not
        /// cast to an enum.
        /// </summary>
        private void VectorLengthWidgetOnSelectedChanged(string key)
        {
            // The key is parsed as a plain integer, matching the
            // AppSettings.VectorLengthLimit.ToString() key set in InitParams.
            Activity.ConfigManager.OnVectorLengthChanged(int.Parse(key));
        }

        /// <summary>
        /// Обработка события выбора строки из виджета качества работы в режиме матриц
        /// </summary>
        /// <param name="key">Ключ выбранной строки</param>
        private void MatrixQualityWidgetOnSelectedChanged(string key)
        {
            // Parses the key into ConfigMatrixQualityMode, the form ApplyConfig writes from
            // config.MatrixQuality.
            Activity.ConfigManager.OnMatrixQualityChanged((Jalbetor.Ogl.Compute.ConfigMatrixQualityMode) int.Parse(key));
        }

        /// <summary>
        /// Обработка события работы виджета генерации данных прибора
        /// </summary>
        /// <param name="val">Вкл/выкл</param>
        private void EmulateDataSwitchOnCheckedChanged(bool val)
        {
            // Forwards the emulate-data state to ConfigManager; InitParams fills this switch from
            // ConfigUI.EmulateData.
            Activity.ConfigManager.OnUIEmulateDataChanged(val);
        }
        
        /// <summary>
        /// Обработка события работы виджета комплексного тестирования
        /// </summary>
        /// <param name="val">Вкл/выкл</param>
        private void DoBenchmarkSwitchOnCheckedChanged(bool val)
        {
            // Forwards the benchmark state to ConfigManager; InitParams fills this switch from
            // ConfigUI.DoBenchmark.
            Activity.ConfigManager.OnUIDoBenchmarkChanged(val);
        }

        /// <summary>
        /// Обработка события работы виджета записи реконструированных данных
        /// </summary>
        /// <param name="val">Вкл/выкл</param>
        private void ReconstructDataSwitchOnCheckedChanged(bool val)
        {
            // Forwards the save-reconstructed-data state to ConfigManager; InitParams fills this
            // switch from AppSettings.SaveReconstructedData.
            Activity.ConfigManager.OnUISaveReconstructedData(val);
        }
        #endregion
    }
}
