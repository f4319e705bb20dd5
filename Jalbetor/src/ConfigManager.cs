/*
 * Turns settings changes and lifecycle events from the UI into updates of shared application
 * state. Each change is then pushed to whichever pages and sidebars are currently built and, for
 * device settings, sent through the connection manager. Per-measurement settings go through
 * SetConfigValue, which uses reflection to write the named BscanConfig property into the current
 * mode's measurement config, and mirrors it into GlobalConfig unless that measurement is offline;
 * IsEnabledConfig applies the same rules to tell the UI which settings may be edited. Mode
 * switches and returns to realtime first route through a dialog that can auto-save live data,
 * reset the measurement, and refresh the pages one after another before a completion callback
 * runs. Most notifications look a component up by content type and skip it when it is absent or of
 * another class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using CoreLibrary;
using CoreLibrary.Utils;
using Jalbetor.Classes;
using Jalbetor.Ogl.Compute;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Pages;
using Jalbetor.UI.Sidebars;
using Jalbetor.Utils;
using AppSettings = Jalbetor.Utils.AppSettings;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor 
{
    /// <summary>
    /// Keeps no state of its own besides the activity; every setting it reads or writes lives in
    /// static objects on MainApplication, AppSettings and CoreLibrary.AppSettings, so changes made
    /// here are seen by all other code reading those objects.
    /// </summary>
    public class ConfigManager
    {
        /// <summary>
        /// Gives access to the page and sidebar containers, the tab strip, the connection manager
        /// and UI-thread dispatch; the manager works only as long as this activity does.
        /// </summary>
        private readonly MainActivity _activity;

        public ConfigManager(MainActivity activity)
        {
            _activity = activity;
        }
        
        /// <summary>
        /// Pages are told before sidebars; unlike resume and pause, the tab strip is not forwarded
        /// start and stop.
        /// </summary>
        public void OnActivityStart()
        {
            _activity.PageContent.OnActivityStart();
            _activity.SidebarContent.OnActivityStart();
        }

        public void OnActivityStop()
        {
            _activity.PageContent.OnActivityStop();
            _activity.SidebarContent.OnActivityStop();
        }

        /// <summary>
        /// Before components resume, emulation data is requested if emulation is on and either
        /// buffer is missing; the loading runs on the thread pool, so pages may resume before the
        /// buffers are filled.
        /// </summary>
        public void OnActivityResume()
        {
            if (MainApplication.ConfigUI.EmulateData)
            {
                // Loaded silently here: no loading overlay on resume, unlike when emulation is
                // switched on from the settings.
                if (MainApplication.ArrayFakeData == null || MainApplication.MatrixFakeData == null)
                    LoadFakeData(true);
            }
            
            // Order is pages, sidebars, then tabs; pause uses the same order.
            _activity.PageContent.OnActivityResume();
            _activity.SidebarContent.OnActivityResume();
            _activity.SidebarTabs.OnActivityResume();
        }

        public void OnActivityPause()
        {
            _activity.PageContent.OnActivityPause();
            _activity.SidebarContent.OnActivityPause();
            _activity.SidebarTabs.OnActivityPause();
        }

        /// <summary>
        /// Событие при переключении в автономный режим
        /// </summary>
        public void OnEnableOffline(Action onComplete = null)
        {
            // The offline flag is set on the current mode's measurement before anything else, so
            // the slice-bound reset inside the change handler no longer mirrors values into
            // GlobalConfig. For a mode outside the three cases nothing happens and onComplete is
            // never called.
            switch (AppSettings.Mode)
            {
                case ModeOption.Bscan:
                    MainApplication.CurrentBscan.Config.OfflineMode = true;
                    // On a worker thread the refresh is queued to the UI thread; on the UI thread
                    // Android runs it at once, inside this call.
                    _activity.RunOnUiThread(() =>
                    {
                        OnBscanChanged(() =>                                                                                                    
                        {
                            // Runs only after both the B-scan and volume pages have reported
                            // completion through ChangePagesInTurn; config and measure state are
                            // sent last so the device gets the settings as they stand after the
                            // switch.
                            _activity.SidebarTabs.OnOfflineEnabled();
                            _activity.CheckOfflineModeUI();
                            _activity.ConnectionManager.SendConfig(MainApplication.CurrentConfig); 
                            _activity.ConnectionManager.SendMeasureState();
                            onComplete?.Invoke();
                        });
                    });
                    break;
                
                // Same sequence as the B-scan case, driven by the crack measurement and its change
                // handler.
                case ModeOption.Crack:
                    MainApplication.CurrentCrack.Config.OfflineMode = true;
                    _activity.RunOnUiThread(() =>
                    {
                        OnCrackChanged(() =>                                                                                                    
                        {
                            _activity.SidebarTabs.OnOfflineEnabled();
                            _activity.CheckOfflineModeUI();
                            _activity.ConnectionManager.SendConfig(MainApplication.CurrentConfig); 
                            _activity.ConnectionManager.SendMeasureState();
                            onComplete?.Invoke();
                        });
                    });
                    break;
                
                // Same sequence again, driven by the map and its change handler.
                case ModeOption.Map:
                    MainApplication.CurrentMap.Config.OfflineMode = true;
                    _activity.RunOnUiThread(() =>
                    {
                        OnMapChanged(() =>                                                                                                    
                        {
                            _activity.SidebarTabs.OnOfflineEnabled();
                            _activity.CheckOfflineModeUI();
                            _activity.ConnectionManager.SendConfig(MainApplication.CurrentConfig); 
                            _activity.ConnectionManager.SendMeasureState();
                            onComplete?.Invoke();
                        });
                    });
                    break;
            }
        }
        
        /// <summary>
        /// Событие при переключении в оперативный режим
        /// </summary>
        public void OnDisableOffline(Action onComplete = null)
        {
            // Clearing the flag first means the slice-bound update that follows writes through to
            // GlobalConfig again. The reset itself starts on the calling thread: each
            // Reset…ToRealtime reloads the measurement right away and posts the page refresh on
            // its own, so only the final UI updates are marshalled here.
            switch (AppSettings.Mode)
            {
                case ModeOption.Bscan:
                    MainApplication.CurrentBscan.Config.OfflineMode = false;
                    ResetBscanToRealtime(() =>                                                                              
                    {                
                        // The callback arrives from ChangePagesInTurn's Finish, already on the UI
                        // thread, where Android's runOnUiThread runs the action immediately.
                        _activity.RunOnUiThread(() =>
                        {
                            _activity.SidebarTabs.OnOfflineDisabled();
                            _activity.CheckOfflineModeUI();
                            _activity.ConnectionManager.SendConfig(MainApplication.CurrentConfig);
                            _activity.ConnectionManager.SendMeasureState();
                            onComplete?.Invoke();
                        });
                    });
                    break;
                
                case ModeOption.Crack:
                    MainApplication.CurrentCrack.Config.OfflineMode = false;
                    ResetCrackToRealtime(() =>                                                                              
                    {                
                        _activity.RunOnUiThread(() =>
                        {
                            _activity.SidebarTabs.OnOfflineDisabled();
                            _activity.CheckOfflineModeUI();
                            _activity.ConnectionManager.SendConfig(MainApplication.CurrentConfig);
                            _activity.ConnectionManager.SendMeasureState();
                            onComplete?.Invoke();
                        });
                    });
                    break;
                
                case ModeOption.Map:
                    MainApplication.CurrentMap.Config.OfflineMode = false;
                    ResetMapToRealtime(() =>                                                                              
                    {                
                        _activity.RunOnUiThread(() =>
                        {
                            _activity.SidebarTabs.OnOfflineDisabled();
                            _activity.CheckOfflineModeUI();
                            _activity.ConnectionManager.SendConfig(MainApplication.CurrentConfig);
                            _activity.ConnectionManager.SendMeasureState();
                            onComplete?.Invoke();
                        });
                    });
                    break;
            }
        }
        
        /// <summary>
        /// Загрузка предыдущих данных из автономной памяти
        /// </summary>
        public void OnPrevLoadSavedData()
        {
            // The list sidebar for the current mode must be present: a missing one makes the call
            // fail on null, and one of another class makes the cast throw. Modes outside the three
            // cases do nothing.
            switch (AppSettings.Mode)
            {
                case ModeOption.Bscan:
                    ((BscanListSidebar) (object) _activity.SidebarContent.GetContent(SidebarContentType.BscanList)).OnLoadPrevItem();
                    break;
                
                case ModeOption.Crack:
                    ((CrackListSidebar) (object) _activity.SidebarContent.GetContent(SidebarContentType.CrackList)).OnLoadPrevItem();
                    break;
                
                case ModeOption.Map:
                    ((MapListSidebar) (object) _activity.SidebarContent.GetContent(SidebarContentType.MapList)).OnLoadPrevItem();
                    break;
            }
        }
        
        /// <summary>
        /// Загрузка следующих данных из автономной памяти
        /// </summary>
        public void OnNextLoadSavedData()
        {
            // Steps forward in the same list sidebar as the previous-item handler; the same
            // presence requirement applies.
            switch (AppSettings.Mode)
            {
                case ModeOption.Bscan:
                    ((BscanListSidebar) (object) _activity.SidebarContent.GetContent(SidebarContentType.BscanList)).OnLoadNextItem();
                    break;
                
                case ModeOption.Crack:
                    ((CrackListSidebar) (object) _activity.SidebarContent.GetContent(SidebarContentType.CrackList)).OnLoadNextItem();
                    break;
                
                case ModeOption.Map:
                    ((MapListSidebar) (object) _activity.SidebarContent.GetContent(SidebarContentType.MapList)).OnLoadNextItem();
                    break;
            }
        }
        
        /// <summary>
        /// Событие при смене единицы измерений
        /// </summary>
        public void OnAppUnitChanged(MeasureUnit value)
        {
            // Stored in CoreLibrary.AppSettings, not in the AppSettings alias used elsewhere here;
            // components are told after the store, and the map step conversions below read this
            // unit.
            CoreLibrary.AppSettings.Unit = value;
            
            _activity.SidebarContent.OnMeasureUnitChanged(value);
            _activity.PageContent.OnMeasureUnitChanged(value);
        }
        
        /// <summary>
        /// Событие при смене языка приложения
        /// </summary>
        public void OnAppLanguageChanged(String value)
        {
            // The locale is applied, then this activity is finished and a fresh MainActivity
            // started with a fade, so every view is rebuilt with the new language; this manager
            // keeps pointing at the finishing activity afterwards.
            LocaleHelper.SetLocale(this._activity, value);

            _activity.Finish();
            _activity.StartActivity(new Intent(_activity, typeof(MainActivity)));
            _activity.OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
        }

        /// <summary>
        /// Событие при изменении раскладки видео
        /// </summary>
        public void OnAppLayoutChanged(ConfigLayout value)
        {
            // The layout is stored in AppSettings and the activity rearranges its views; no page
            // or sidebar is notified directly.
            AppSettings.Layout = value;
            _activity.ChangeLayout(value);
        }

        /// <summary>
        /// Событие при включении звука
        /// </summary>
        public void OnAppSoundChanged(bool value)
        {
            // Only stored; nothing is sent to the device or told to any component.
            AppSettings.Sound = value;
        }

        /// <summary>
        /// Событие при включении звука в дефектоскопе
        /// </summary>
        public void OnDeviceSoundChanged(bool value)
        {
            // Stored only, unlike the LED and amplification settings below, which are also sent to
            // the device at once.
            AppSettings.DeviceSound = value;
        }

        /// <summary>
        /// Событие при включении подсветки дефектоскопа
        /// </summary>
        public void OnDeviceLedChanged(bool value)
        {
            // Stored, then sent to the device on every call, even when the value did not change.
            AppSettings.DeviceLED = value;
            _activity.ConnectionManager.SendLED(value);
        }
        
        /// <summary>
        /// Событие при включении усиления дефектоскопа
        /// </summary>
        public void OnDeviceAmplificationChanged(bool value)
        {
            // Same pattern as the LED: stored, then sent without an equality check.
            AppSettings.DeviceAmplification = value;
            _activity.ConnectionManager.SendAmplification(value);
        }

        /// <summary>
        /// Событие при изменении длинны вектора канала связи
        /// </summary>
        public void OnVectorLengthChanged(int value)
        {
            // Stored and sent; no page or sidebar is told about the new limit.
            AppSettings.VectorLengthLimit = value;
            _activity.ConnectionManager.SendVectorLength(value);
        }
        
        /// <summary>
        /// Событие при смене режима А-наборки
        /// </summary>
        public void OnAscanModeChanged(ConfigAscanEnum value)
        {
            // Goes through SetConfigValue, so the value lands in the current measurement's config
            // and reaches GlobalConfig only in realtime. The page receives the value read back,
            // which in map mode with several points stays the old one unless the property is an
            // unblocked software setting.
            var newValue = (ConfigAscanEnum)SetConfigValue(nameof(BscanConfig.AscanMode), value);
            
            if (_activity.PageContent.GetContent(PageContentType.Bscan) is BscanPage bscanPage)
                bscanPage.OnAscanModeUpdate(newValue);
        }
        
        /// <summary>
        /// Событие при активации дополнительных функций
        /// </summary>
        public void ToggleDeveloperMode(Activity context)
        {
            // Flips the global developer flag and shows the matching message using the passed
            // context, which may differ from the manager's activity; the notifications that follow
            // all go to components of the manager's activity.
            CoreLibrary.AppSettings.IsDeveloperEnabled = !CoreLibrary.AppSettings.IsDeveloperEnabled;
            var isDevMode = CoreLibrary.AppSettings.IsDeveloperEnabled;
            var text = context.GetText(isDevMode ? Resource.String.Jalbetor_4_0_Config_Misc_Dev_On : Resource.String.Jalbetor_4_0_Config_Misc_Dev_Off);
            Alert.Show(context, text);

            // The tab strip is told in every case; the four components below only if currently
            // built.
            _activity.SidebarTabs.OnDeveloperModeChanged(isDevMode);

            if (_activity.PageContent.GetContent(PageContentType.Connection) is ConnectionPage connectionPage)
                connectionPage.OnDeveloperModeChanged(isDevMode);
            
            if (_activity.SidebarContent.GetContent(SidebarContentType.SystemConfig) is ConfigSystemSidebar sidebarSystemConfig)
                sidebarSystemConfig.OnDeveloperModeChanged(isDevMode);
            
            if (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) is ConfigViewSidebar sidebarViewConfig)
                sidebarViewConfig.OnDeveloperModeChanged(isDevMode);
            
            if (_activity.SidebarContent.GetContent(SidebarContentType.AscanConfig) is ConfigAscanSidebar sidebarAscanConfig)
                sidebarAscanConfig.OnDeveloperModeChanged(isDevMode);
        }
        
        /// <summary>
        /// Событие при смене режима
        /// </summary>
        public void OnAppModeChanged(ModeOption value)
        {
            // The mode is stored first and read back; returning when it is unchanged makes
            // reselecting the current mode a no-op. Everything after this runs with
            // AppSettings.Mode already set to the new mode.
            var oldMode = AppSettings.Mode;
            AppSettings.Mode = value;
            ModeOption newMode = AppSettings.Mode;
            if (oldMode == newMode) return;
            
            // The three measurements are captured once, so the nested callbacks test the offline
            // flags of these objects.
            var map = MainApplication.CurrentMap;
            var bscan = MainApplication.CurrentBscan;
            var crack =MainApplication.CurrentCrack;
            // Final step shared by every path: slice bounds recomputed for the new mode, tabs,
            // activity layout, sidebar and pages switched, then both configs and the measure state
            // sent.
            void SwitchUI()
            {
                ResetSliceBounds();
                _activity.SidebarTabs.OnModeChanged(newMode);
                // The first tuple item from the activity's SwitchUI is handed to both pages as
                // playback, so the activity must switch before the pages are told.
                var (playback, _) = _activity.SwitchUI();
                _activity.SidebarContent.OnModeChanged(newMode);
                var page = _activity.PageContent;
                (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnModeChanged(newMode, playback);
                (page.GetContent(PageContentType.Volume) as VolumePage)?.OnModeChanged(newMode, playback);
                // Sent after the UI switch, so the device receives the config and A-scan config as
                // they stand in the new mode.
                _activity.ConnectionManager.SendConfig(MainApplication.CurrentConfig);
                _activity.ConnectionManager.SendConfig(MainApplication.ConfigAscan);
                _activity.ConnectionManager.SendMeasureState();
            }
             
            // Leaving a realtime measurement routes through the matching CheckRealtime method,
            // which offers to save its live data when there is any; the rest of the switch runs
            // only from its callback, after the user answers. Each CheckRealtime method throws if
            // its measurement is not the default one.
            switch (oldMode) 
            {
                case ModeOption.Bscan when !bscan.Config.OfflineMode:
                    CheckRealtimeBscan(() =>
                    {
                        // Example: crack realtime to map realtime saves or discards the crack data
                        // and resets the crack measurement, then the map is reset here before
                        // SwitchUI. An offline target keeps the data it has loaded.
                        switch (newMode) 
                        {                        
                            case ModeOption.Crack when !crack.Config.OfflineMode:
                                ResetCrack();
                                break;
                            
                            case ModeOption.Map when !map.Config.OfflineMode:
                                ResetMap();
                                break;
                        }
                        SwitchUI();
                    });
                    // The return is needed because the switch finishes inside the callback;
                    // falling through would reset the target and run SwitchUI a second time.
                    return;
                
                case ModeOption.Crack when !crack.Config.OfflineMode:
                    CheckRealtimeCrack(() =>
                    {
                        switch (newMode) 
                        {                        
                            case ModeOption.Bscan when !bscan.Config.OfflineMode:
                                ResetBscan();
                                break;
                            
                            case ModeOption.Map when !map.Config.OfflineMode:
                                ResetMap();
                                break;
                        }
                        SwitchUI();
                    });
                    return;
                
                case ModeOption.Map when !map.Config.OfflineMode:
                    CheckRealtimeMap(() =>
                    {
                        switch (newMode) 
                        {
                            case ModeOption.Bscan when !bscan.Config.OfflineMode:
                                ResetBscan();
                                break;
                            
                            case ModeOption.Crack when !crack.Config.OfflineMode:
                                ResetCrack();
                                break;
                        }
                        SwitchUI();
                    });
                    return;
            }
  
            // Reached when the old mode was offline or outside the three cases: no dialog is
            // shown, only the target measurement is reset if it is realtime, and the UI switches
            // at once.
            switch (newMode)
            {
                case ModeOption.Bscan when !bscan.Config.OfflineMode:
                    ResetBscan();
                    break;
                    
                case ModeOption.Crack when !crack.Config.OfflineMode:
                    ResetCrack();
                    break;
                
                case ModeOption.Map when !map.Config.OfflineMode:
                    ResetMap();
                    break;
            }              
            SwitchUI();
        }

        /// <summary>
        /// Событие при смене панели контроля
        /// </summary>
        public void OnSetupPanelChanged(SetupPanelOption panel, bool tabs)
        {
            // Selecting the panel already shown is ignored. The tabs flag decides whether the tab
            // strip is told of the new panel; the activity's UI switch runs either way.
            var ui = MainApplication.ConfigUI;
            if (ui.SetupPanel == panel) return;
            ui.SetupPanel = panel;
            
            if (tabs) _activity.SidebarTabs.OnSetupPanelChanged(panel);
            _activity.SwitchUI();
        }
        
        /// <summary>
        /// Событие при смене панели настроек А-наборки
        /// </summary>
        public void OnAscanPanelChanged(AscanPanelOption panel, bool tabs)
        {
            // Same pattern as the setup panel, for the A-scan settings panel.
            var ui = MainApplication.ConfigUI;
            if (ui.AscanPanel == panel) return;
            ui.AscanPanel = panel;
            
            if (tabs) _activity.SidebarTabs.OnAscanPanelChanged(panel);
            _activity.SwitchUI();
        }
        
        /// <summary>
        /// Событие при смене панели настроек В-наборки
        /// </summary>
        public void OnBscanPanelChanged(BscanPanelOption panel, bool tabs)
        {
            // Same pattern, for the B-scan settings panel.
            var ui = MainApplication.ConfigUI;
            if (ui.BscanPanel == panel) return;
            ui.BscanPanel = panel;
            
            if (tabs) _activity.SidebarTabs.OnBscanPanelChanged(panel);
            _activity.SwitchUI();
        }
        
        /// <summary>
        /// Событие при смене панели настроек трещин
        /// </summary>
        public void OnCrackPanelChanged(CrackPanelOption panel, bool tabs)
        {
            // Same pattern, for the crack settings panel.
            var ui = MainApplication.ConfigUI;
            if (ui.CrackPanel == panel) return;
            ui.CrackPanel = panel;
            
            if (tabs) _activity.SidebarTabs.OnCrackPanelChanged(panel);
            _activity.SwitchUI();
        }
        
        /// <summary>
        /// Событие при смене панели настроек сканирования
        /// </summary>
        public void OnMapPanelChanged(MapPanelOption panel, bool tabs)
        {
            // Same pattern, for the map settings panel; the saved-map dialog also calls this with
            // tabs set.
            var ui = MainApplication.ConfigUI;
            if (ui.MapPanel == panel) return;
            ui.MapPanel = panel;
            
            if (tabs) _activity.SidebarTabs.OnMapPanelChanged(panel);
            _activity.SwitchUI();
        }
        
        /// <summary>
        /// Событие при активации бенчмарка
        /// </summary>
        public void OnUIDoBenchmarkChanged(bool value)
        {
            // Only the flag is stored; nothing else reacts here.
            MainApplication.ConfigUI.DoBenchmark = value;
        }
        
        /// <summary>
        /// Событие при сохранении восстановленных данных
        /// </summary>
        public void OnUISaveReconstructedData(bool value)
        {
            // Stored in AppSettings; no component is notified.
            AppSettings.SaveReconstructedData = value;
        }

        /// <summary>
        /// Событие при активации эмуляции данных
        /// </summary>
        public void OnUIEmulateDataChanged(bool value)
        {
            // The flag is stored before the pages are told. The fake data load only happens when
            // turning emulation on with a buffer missing, and it shows a loading overlay; turning
            // emulation off leaves the loaded buffers in memory.
            MainApplication.ConfigUI.EmulateData = value;
            var page = _activity.PageContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnEmulateData(value);
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnEmulateData(value);
            
            if (value)
            {
                if (MainApplication.ArrayFakeData == null || MainApplication.MatrixFakeData == null)
                    LoadFakeData();
            }
        }

        /// <summary>
        /// Событие при смене шага реконструкции
        /// </summary>
        public void OnMatrixQualityChanged(ConfigMatrixQualityMode value)
        {
            // The returned value is not needed. Slice bounds are recomputed after the write, so
            // the pages and the view sidebar below see a range derived from the config as it
            // stands after the change.
            SetConfigValue(nameof(BscanConfig.MatrixQuality), value);
            ResetSliceBounds();
            
            var page = _activity.PageContent;
            var sidebar = _activity.SidebarContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnReconstructionStepChanged();
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnReconstructionStepChanged();
            (sidebar.GetContent(SidebarContentType.ViewConfig) as ConfigViewSidebar)?.OnReconstructionStepChanged();
        }
        
        /// <summary>
        /// Событие при смене типа курсора
        /// </summary>
        public void OnCursorTypeChanged(ConfigCursorType value)
        {
            // Written directly to the global config and all three measurement configs, bypassing
            // SetConfigValue, so offline and map point-count rules do not apply and all four
            // configs end with the same cursor type.
            var globalConfig = MainApplication.GlobalConfig;       
            var currentBscan = MainApplication.CurrentBscan;
            var currentCrack = MainApplication.CurrentCrack;
            var currentMap = MainApplication.CurrentMap;
            
            globalConfig.CursorType = value;
            currentBscan.Config.CursorType = value;
            currentCrack.Config.CursorType = value;
            currentMap.Config.CursorType = value;

            // Only the B-scan page is told.
            if (_activity.PageContent.GetContent(PageContentType.Bscan) is BscanPage bscanPage)
                bscanPage.OnCursorTypeChanged(value);
        }

        /// <summary>
        /// Событие при смене значения программного усиления
        /// </summary>
        public void OnAscanSoftwareGainChanged(int value)
        {
            // The property is read back, so the page gets whatever the setter stored rather than
            // the raw argument.
            var config = MainApplication.ConfigAscan;
            config.SoftwareGain = value;

            var newValue = config.SoftwareGain;

            if (_activity.PageContent.GetContent(PageContentType.Ascan) is AscanPage ascanPage)
                ascanPage.OnAscanSoftwareGainChanged(newValue);
        }

        /// <summary>
        /// Событие при смене доступности всех точек
        /// </summary>
        public void OnAscanArableViewChanged(bool value)
        {
            // Stored on the A-scan config and passed to the page; not sent to the device.
            var config = MainApplication.ConfigAscan;
            config.ArableView = value;

            if (_activity.PageContent.GetContent(PageContentType.Ascan) is AscanPage ascanPage)
                ascanPage.OnArableViewChanged(value);
        }

        /// <summary>
        /// Событие при включении ВРЧ
        /// </summary>
        public void OnAscanTGCEnableChanged(bool value)
        {
            // The A-scan page is told only that the TGC function changed, without the new flag.
            var config = MainApplication.ConfigAscan;
            config.TGCEnable = value;

            if (_activity.PageContent.GetContent(PageContentType.Ascan) is AscanPage ascanPage)
                ascanPage.OnTGCFunctionChanged();
        }

        /// <summary>
        /// Событие при смене усреднения
        /// </summary>
        public void OnAscanAverageCountChanged(int value)
        {
            // Read back after the setter and sent to the device; no page or sidebar is notified.
            var config = MainApplication.ConfigAscan;
            config.AverageCount = value;

            var newValue = config.AverageCount;
            _activity.ConnectionManager.SendAscanAveraging(newValue);
        }

        /// <summary>
        /// Событие при активации измерительного канала
        /// </summary>
        public void OnAscanQuadroTransmitterChanged(int value)
        {
            (_activity.SidebarContent.GetContent(SidebarContentType.AscanConfig) as ConfigAscanSidebar)?.OnAscanQuadroTransmitterChanged(value);
            // The sidebar is told before the equality check, so it updates even when the value is
            // unchanged; the device only hears of real changes.
            var config = MainApplication.ConfigAscan;
            if (config.QuadroTransmitter == value) return;
            config.QuadroTransmitter = value;
            // The device receives the stored value less one: selecting 3 sends 2. The same offset
            // is used when the measurement mode changes.
            _activity.ConnectionManager.SendQuadroTransmitter(config.QuadroTransmitter - 1);
        }

        /// <summary>
        /// Событие при активации измерительного канала
        /// </summary>
        public void OnAscanSingleTransmitterChanged(int value)
        {
            (_activity.SidebarContent.GetContent(SidebarContentType.AscanConfig) as ConfigAscanSidebar)?.OnAscanSingleTransmitterChanged(value);
            // Same ordering as the quadro transmitter: sidebar first, then the equality check.
            var config = MainApplication.ConfigAscan;
            if (config.SingleTransmitter == value) return;
            config.SingleTransmitter = value;
            // Also sent less one: selecting 1 sends 0.
            _activity.ConnectionManager.SendSingleTransmitter(config.SingleTransmitter - 1);
        }

        /// <summary>
        /// Событие при активации измерительного канала
        /// </summary>
        public void OnAscanReceiverChanged(int value)
        {
            // Stored without an equality check and never sent to the device; the sidebar is told
            // first, then the A-scan page.
            MainApplication.ConfigAscan.Receiver = value;

            (_activity.SidebarContent.GetContent(SidebarContentType.AscanConfig) as ConfigAscanSidebar)?.OnAscanReceiverChanged(value);
            if (_activity.PageContent.GetContent(PageContentType.Ascan) is AscanPage ascanPage)
                ascanPage.OnReceiverChanged(value);
        }
        
        /// <summary>
        /// Событие при смене алгоритма
        /// </summary>
        public void OnAscanAlgorithmChanged(ConfigAscanAlgorithm value)
        {
            // Repeated selections are ignored; only the A-scan page reacts and nothing reaches the
            // device.
            if (MainApplication.ConfigAscan.AmplitudeAlgorithm == value) return;
            MainApplication.ConfigAscan.AmplitudeAlgorithm = value;
            
            if (_activity.PageContent.GetContent(PageContentType.Ascan) is AscanPage ascanPage) 
                ascanPage.OnAlgorithmChanged(value);
        }

        /// <summary>
        /// Событие при смене представления данных
        /// </summary>
        public void OnAscanRepresentationChanged(ConfigAscanRepresentation value)
        {
            // Same pattern as the algorithm: ignored when unchanged, otherwise only the A-scan
            // page is told.
            if (MainApplication.ConfigAscan.Representation == value) return;
            MainApplication.ConfigAscan.Representation = value;
      
            if (_activity.PageContent.GetContent(PageContentType.Ascan) is AscanPage ascanPage) 
                ascanPage.OnRepresentationChanged(value);
        }

        /// <summary>
        /// Событие при смене стробы
        /// </summary>
        public void OnAscanStrobeChanged(ConfigAscanStrobe value)
        {
            // Unlike algorithm and representation, both the A-scan page and the A-scan sidebar are
            // told.
            if (MainApplication.ConfigAscan.StrobeSelection == value) return;
            MainApplication.ConfigAscan.StrobeSelection = value;
                
            if (_activity.PageContent.GetContent(PageContentType.Ascan) is AscanPage ascanPage) 
               ascanPage.OnStrobeChanged(value);
            (_activity.SidebarContent.GetContent(SidebarContentType.AscanConfig) as ConfigAscanSidebar)?.OnStrobeChanged(value);
        }

        /// <summary>
        /// Событие при смене цветного окна
        /// </summary>
        public void OnAscanViewGateChanged(int value)
        {
            // Read back after the setter, then passed to the A-scan page only.
            var config = MainApplication.ConfigAscan;
            config.ViewGate = value;

            var newValue = config.ViewGate;

            if (_activity.PageContent.GetContent(PageContentType.Ascan) is AscanPage ascanPage)
                ascanPage.OnViewGateChanged(newValue);
        }

        /// <summary>
        /// Событие при смене В-наборки
        /// </summary>
        public void OnBscanChanged(Action onComplete = null)
        {
            // Slice bounds are reset for the new measurement before anything redraws, the sidebar
            // content updates synchronously, then the B-scan and volume pages refresh one after
            // the other; onComplete runs once both have finished.
            ResetSliceBounds();

            _activity.SidebarContent.OnBscanChanged();
            ChangePagesInTurn((bscanPage, done) => bscanPage.OnBscanChanged(done), (volumePage, done) => volumePage.OnBscanChanged(done), onComplete);
        }

        /// <summary>
        /// Runs the B-scan page's step, then the volume page's from its callback, then onComplete:
        /// strictly one after another, each posted back to the UI thread. An absent page is skipped.
        /// </summary>
        private void ChangePagesInTurn(Action<BscanPage, Action> bscanStep, Action<VolumePage, Action> volumeStep, Action onComplete)
        {
            // The container is captured once, but each page is looked up when its turn comes.
            var page = _activity.PageContent;
            // Posted even when onComplete is null, in which case the posted action does nothing.
            void Finish() => _activity.RunOnUiThread(() => onComplete?.Invoke());
            // A step must call its done action once: if it never does, the volume step and
            // onComplete never run; if it calls it twice, the later steps run twice. Called on the
            // UI thread, done runs the next step at once, inside that call.
            void NextVolume() => _activity.RunOnUiThread(() =>
            {
                if (page.GetContent(PageContentType.Volume) is VolumePage volumePage)
                    volumeStep(volumePage, Finish);
                else
                    Finish();
            });
            // With no B-scan page the chain starts directly at the volume step; with neither page
            // only onComplete runs.
            if (page.GetContent(PageContentType.Bscan) is BscanPage bscanPage)
                bscanStep(bscanPage, NextVolume);
            else
                NextVolume();
        }

        /// <summary>
        /// Событие при смене программного усиления
        /// </summary>
        public void OnSoftwareGainChanged(int value)
        {
            // The stored colour gain goes to both pages and two sidebars; it is not sent to the
            // device, unlike the analog gain below.
            var newValue = (int)SetConfigValue(nameof(BscanConfig.ColorGain), value);
            
            var page = _activity.PageContent;
            var sidebar = _activity.SidebarContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnSoftwareGainChanged(newValue);
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnSoftwareGainChanged(newValue);
            (sidebar.GetContent(SidebarContentType.BscanConfig) as ConfigBscanSidebar)?.OnSoftwareGainChanged(newValue);
            (sidebar.GetContent(SidebarContentType.ViewConfig) as ConfigViewSidebar)?.OnSoftwareGainChanged(newValue);
        }

        /// <summary>
        /// Событие при смене аналогового усиления
        /// </summary>
        public void OnHardwareGainChanged(int value)
        {
            // In B-scan and crack modes SetConfigValue itself reloads the measurement when the
            // property carries HardwareAttribute; in map mode the map is reloaded here with
            // LoadWithClear instead.
            var newValue = (int)SetConfigValue(nameof(BscanConfig.AnalogGain), value);
            if (AppSettings.Mode == ModeOption.Map) 
                MainApplication.CurrentMap.LoadWithClear();

            var page = _activity.PageContent;
            var sidebar = _activity.SidebarContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnHardwareGainChanged(newValue);
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnHardwareGainChanged(newValue);
            (page.GetContent(PageContentType.Ascan) as AscanPage)?.OnTGCFunctionChanged();
            (sidebar.GetContent(SidebarContentType.BscanConfig) as ConfigBscanSidebar)?.OnHardwareGainChanged(newValue);
            (sidebar.GetContent(SidebarContentType.AscanConfig) as ConfigAscanSidebar)?.OnHardwareGainChanged(newValue);
            (sidebar.GetContent(SidebarContentType.Map) as MapSidebar)?.OnHardwareParamChanged();
            // The value read back from the config is sent last, after every component has been
            // updated.
            _activity.ConnectionManager.SendGain(newValue);
        }
        
        /// <summary>
        /// Событие при смене ВРЧ
        /// </summary>
        public void OnTGCChanged(float value)
        {
            // The string must match a BscanConfig property name exactly, or SetConfigValue throws;
            // the rest follows the analog gain pattern, with pages told only that a hardware
            // parameter changed.
            var newValue = (float)SetConfigValue("TGC", value);
            if (AppSettings.Mode == ModeOption.Map) 
                MainApplication.CurrentMap.LoadWithClear();
            
            var page = _activity.PageContent;
            var sidebar = _activity.SidebarContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnHardwareParamChanged();
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnHardwareParamChanged();
            (page.GetContent(PageContentType.Ascan) as AscanPage)?.OnTGCFunctionChanged();
            (sidebar.GetContent(SidebarContentType.AscanConfig) as ConfigAscanSidebar)?.OnTGCChanged(newValue);
            (sidebar.GetContent(SidebarContentType.BscanConfig) as ConfigBscanSidebar)?.OnTGCChanged(newValue);
            (sidebar.GetContent(SidebarContentType.Map) as MapSidebar)?.OnHardwareParamChanged();
            // Sent after all components have been told, as with the other hardware settings.
            _activity.ConnectionManager.SendTGC(newValue);
        }

        /// <summary>
        /// Событие при смене задержки ВРЧ
        /// </summary>
        public void OnTGCDelayChanged(int value)
        {
            // Same pattern as TGC, for the TGC delay; the name is again given as a string.
            var newValue = (int)SetConfigValue("TGCDelay", value);
            if (AppSettings.Mode == ModeOption.Map) 
                MainApplication.CurrentMap.LoadWithClear();
            
            var page = _activity.PageContent;

            var sidebar = _activity.SidebarContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnHardwareParamChanged();
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnHardwareParamChanged();
            (page.GetContent(PageContentType.Ascan) as AscanPage)?.OnTGCFunctionChanged();
            (sidebar.GetContent(SidebarContentType.AscanConfig) as ConfigAscanSidebar)?.OnTGCDelayChanged(newValue);
            (sidebar.GetContent(SidebarContentType.BscanConfig) as ConfigBscanSidebar)?.OnTGCDelayChanged(newValue);
            (sidebar.GetContent(SidebarContentType.Map) as MapSidebar)?.OnHardwareParamChanged();
            _activity.ConnectionManager.SendTGCDelay(newValue);
        }

        /// <summary>
        /// Событие при смене кол-во периодов зондирования
        /// </summary>
        public void OnPeriodsNumberChanged(float value)
        {
            // Unlike the gain and TGC handlers, the A-scan page is not told here; both
            // configuration sidebars receive the stored value.
            var newValue = (float)SetConfigValue(nameof(BscanConfig.TractPeriods), value);
            if (AppSettings.Mode == ModeOption.Map) 
                MainApplication.CurrentMap.LoadWithClear();
            
            var page = _activity.PageContent;
            var sidebar = _activity.SidebarContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnHardwareParamChanged();
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnHardwareParamChanged();
            (sidebar.GetContent(SidebarContentType.AscanConfig) as ConfigAscanSidebar)?.OnPeriodsNumberChanged(newValue);
            (sidebar.GetContent(SidebarContentType.BscanConfig) as ConfigBscanSidebar)?.OnPeriodsNumberChanged(newValue);
            (sidebar.GetContent(SidebarContentType.Map) as MapSidebar)?.OnHardwareParamChanged();
            _activity.ConnectionManager.SendPeriodsNumber(newValue);
        }

        /// <summary>
        /// Событие при смене рабочей частоты
        /// </summary>
        public void OnFilterFrequencyChanged(int value)
        {
            // Only the two pages and the map sidebar are told, then the stored frequency is sent
            // to the device.
            var newValue = (int)SetConfigValue(nameof(BscanConfig.FilterFrequency), value);
            if (AppSettings.Mode == ModeOption.Map) 
                MainApplication.CurrentMap.LoadWithClear();

            var page = _activity.PageContent;
            var sidebar = _activity.SidebarContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnHardwareParamChanged();
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnHardwareParamChanged();
            (sidebar.GetContent(SidebarContentType.Map) as MapSidebar)?.OnHardwareParamChanged();
            _activity.ConnectionManager.SendOperatingFrequency(newValue);
        }
        
        /// <summary>
        /// Событие при смене сглаживания
        /// </summary>
        public void OnFilter2DChanged(ConfigFilter2D value)
        {
            // A setting that only affects reconstruction: the pages rebuild through
            // OnReconstructorParamChanged; nothing is reloaded or sent to the device.
            SetConfigValue(nameof(BscanConfig.Smoothing), value);
            
            var page = _activity.PageContent; 
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnReconstructorParamChanged();
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnReconstructorParamChanged();
        }
        
        /// <summary>
        /// Событие при смене люфт-компенсации
        /// </summary>
        public void OnSurfaceCompensationChanged(bool value)
        {
            // Same reconstruction-only pattern, for the compensation flag.
            SetConfigValue(nameof(BscanConfig.UseSWCompensation), value);
            
            var page = _activity.PageContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnReconstructorParamChanged();
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnReconstructorParamChanged();
        }

        /// <summary>
        /// Событие при смене полосы пропускания фильтра
        /// </summary>
        public void OnFilterBandwidthChanged(int value)
        {
            // Same reconstruction-only pattern, for the filter bandwidth.
            SetConfigValue(nameof(BscanConfig.FilterBandwidth), value);
            
            var page = _activity.PageContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnReconstructorParamChanged();
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnReconstructorParamChanged();
        }

        /// <summary>
        /// Событие при смене режима измерений
        /// </summary>
        public void OnMeasurementModeChanged(ConfigMeasurementMode value)
        {
            // oldValue holds what SetConfigValue returns, which is the value now stored in the
            // current measurement's config, and that is what every component below receives.
            var oldValue = (ConfigMeasurementMode)SetConfigValue(nameof(BscanConfig.MeasurementMode), value);
            
            var page = _activity.PageContent;
            var sidebar = _activity.SidebarContent;
            
            // The current measurement is reloaded for the new mode, the map through LoadWithClear;
            // the slice bounds are reset only after the reload.
            switch (AppSettings.Mode)
            {
                case ModeOption.Bscan:
                    MainApplication.CurrentBscan.Load();
                    break;
                
                case ModeOption.Crack:
                    MainApplication.CurrentCrack.Load();
                    break;
                
                case ModeOption.Map:
                    MainApplication.CurrentMap.LoadWithClear();
                    break;
            }
            
            ResetSliceBounds();
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnMeasurementModeChanged(oldValue);
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnMeasurementModeChanged(oldValue);
            (sidebar.GetContent(SidebarContentType.SystemConfig) as ConfigSystemSidebar)?.OnMeasurementModeChanged(oldValue);
            (sidebar.GetContent(SidebarContentType.BscanConfig) as ConfigBscanSidebar)?.OnMeasurementModeChanged(oldValue);
            (sidebar.GetContent(SidebarContentType.AscanConfig) as ConfigAscanSidebar)?.OnMeasurementModeChanged(oldValue);
            (sidebar.GetContent(SidebarContentType.ViewConfig) as ConfigViewSidebar)?.OnMeasurementModeChanged(oldValue);
            (sidebar.GetContent(SidebarContentType.Map) as MapSidebar)?.OnMeasurementModeChanged(oldValue);

            // The measure state is always sent. In B-scan mode the transmitter matching the mode
            // is resent too: Array resends the quadro transmitter and Matrix the single one, each
            // less one. Crack and map modes send only the measure state.
            var cm = _activity.ConnectionManager;
            cm.SendMeasureState();
            if (AppSettings.Mode == ModeOption.Bscan)
            {
                var config = MainApplication.ConfigAscan;
                switch (oldValue)
                {
                    case ConfigMeasurementMode.Array:
                        cm.SendQuadroTransmitter(config.QuadroTransmitter - 1);
                        break;
                
                    case ConfigMeasurementMode.Matrix:
                        cm.SendSingleTransmitter(config.SingleTransmitter - 1);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Событие при смене скорости в нормальном режиме
        /// </summary>
        public void OnUsingVelocityChanged(bool value)
        {
            // The read-back flag goes to the B-scan config sidebar; both pages only learn that the
            // velocity changed.
            var newValue = (bool)SetConfigValue(nameof(BscanConfig.UseMeasuredValues), value);
            
            var page = _activity.PageContent;
            var sidebar = _activity.SidebarContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnVelocityValueChanged();
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnVelocityValueChanged();
            (sidebar.GetContent(SidebarContentType.BscanConfig) as ConfigBscanSidebar)?.OnUsingVelocityChanged(newValue);
        }
        
        /// <summary>
        /// Событие при смене скорости в нормальном режиме
        /// </summary>
        public void OnVelocityValueChanged(int value)
        {
            // Only the pages are told; no sidebar update and nothing is sent.
            SetConfigValue(nameof(BscanConfig.MaterialSpeed), value);

            var page = _activity.PageContent;
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnVelocityValueChanged();
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnVelocityValueChanged();
        }

        /// <summary>
        /// Событие при смене масштабирования
        /// </summary>
        public void OnZoomChanged(int value)
        {
            // Zoom and pan both end in OnZoomPan on the pages; the view sidebar receives the
            // stored value.
            var newValue = (int)SetConfigValue(nameof(BscanConfig.ZoomFactor), value);

            (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) as ConfigViewSidebar)?.OnZoomChanged(newValue);
            (_activity.PageContent.GetContent(PageContentType.Bscan) as BscanPage)?.OnZoomPan();
            (_activity.PageContent.GetContent(PageContentType.Volume) as VolumePage)?.OnZoomPan();
        }

        /// <summary>
        /// Событие при смене позиции в масштабе
        /// </summary>
        public void OnPanChanged(int value)
        {
            // Same pattern as zoom, for the pan index.
            var newValue = (int)SetConfigValue(nameof(BscanConfig.PanIndex), value);

            (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) as ConfigViewSidebar)?.OnPanChanged(newValue);
            (_activity.PageContent.GetContent(PageContentType.Bscan) as BscanPage)?.OnZoomPan();
            (_activity.PageContent.GetContent(PageContentType.Volume) as VolumePage)?.OnZoomPan();
        }

        /// <summary>
        /// Событие при смене типа проецирования
        /// </summary>
        public void OnBscanProjectionChanged(ConfigProjectionView value)
        {
            // Written directly on the B-scan config, not through SetConfigValue, so GlobalConfig
            // keeps its own projection. Slice bounds must be reset because GetMaxSliceIndex counts
            // differently for the C-scan projection; the activity's UI switch follows.
            var bscan = MainApplication.CurrentBscan;
            if (bscan.Config.ProjectionType == value) return;
            bscan.Config.ProjectionType = value;
            
            ResetSliceBounds();
            (_activity.PageContent.GetContent(PageContentType.Bscan) as BscanPage)?.OnProjectionChanged(value);
            (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) as ConfigViewSidebar)?.OnProjectionChanged(value);
            _activity.SwitchUI();
        }
        
        /// <summary>
        /// Событие при смене способа вписывания
        /// </summary>
        public void OnBscanFitChanged(ConfigFitMode value)
        {
            // Repeats are ignored; only the B-scan page refits, and the slice range is left alone.
            var bscan = MainApplication.CurrentBscan;
            if (bscan.Config.FitMode == value) return;
            bscan.Config.FitMode = value;
            
            (_activity.PageContent.GetContent(PageContentType.Bscan) as BscanPage)?.OnFitChanged();
        }
        
        /// <summary>
        /// Событие при смене трещин
        /// </summary>
        public void OnCrackChanged(Action onComplete = null)
        {
            // Same sequence as the B-scan change, driven by the crack measurement.
            ResetSliceBounds();

            _activity.SidebarContent.OnCrackChanged();
            ChangePagesInTurn((bscanPage, done) => bscanPage.OnCrackChanged(done), (volumePage, done) => volumePage.OnCrackChanged(done), onComplete);
        }
        
        /// <summary>
        /// Событие при смене типа проецирования
        /// </summary>
        public void OnCrackProjectionChanged(ConfigProjectionView value)
        {
            // The variable named bscan holds the crack measurement; otherwise this matches the
            // B-scan projection handler.
            var bscan = MainApplication.CurrentCrack;
            if (bscan.Config.ProjectionType == value) return;
            bscan.Config.ProjectionType = value;
            
            ResetSliceBounds();
            (_activity.PageContent.GetContent(PageContentType.Bscan) as BscanPage)?.OnProjectionChanged(value);
            (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) as ConfigViewSidebar)?.OnProjectionChanged(value);
            _activity.SwitchUI();
        }
        
        /// <summary>
        /// Событие при смене способа вписывания
        /// </summary>
        public void OnCrackFitChanged(ConfigFitMode value)
        {
            // Same as the B-scan fit handler, applied to the crack config.
            var bscan = MainApplication.CurrentCrack;
            if (bscan.Config.FitMode == value) return;
            bscan.Config.FitMode = value;
            
            (_activity.PageContent.GetContent(PageContentType.Bscan) as BscanPage)?.OnFitChanged();
        }

        /// <summary>
        /// Событие при смене карты
        /// </summary>
        public void OnMapChanged(Action onComplete = null)
        {
            // Same sequence as the B-scan change, driven by the map.
            ResetSliceBounds();

            _activity.SidebarContent.OnMapChanged();
            ChangePagesInTurn((bscanPage, done) => bscanPage.OnMapChanged(done), (volumePage, done) => volumePage.OnMapChanged(done), onComplete);
        }

        /// <summary>
        /// Событие при смене шага сканирования по Х
        /// </summary>
        public void OnMapStepXChanged(double value)
        {
            // The value arrives in the display unit and is converted back with the unit from
            // CoreLibrary.AppSettings, then rounded to an int: a converted 12.6 becomes 13, and
            // 12.5 becomes 12 because Math.Round rounds halves to even.
            MainApplication.CurrentMap.Config.StepX = (int)Math.Round(MathHelper.ToMeasureValueRevert(value, CoreLibrary.AppSettings.Unit));

            if (_activity.SidebarContent.GetContent(SidebarContentType.Map) is MapSidebar sidebar) 
                sidebar.OnStepsChanged();
        }
        
        /// <summary>
        /// Событие при смене шага сканирования по Y
        /// </summary>
        public void OnMapStepYChanged(double value)
        {
            // Same conversion and rounding as the X step.
            MainApplication.CurrentMap.Config.StepY = (int)Math.Round(MathHelper.ToMeasureValueRevert(value, CoreLibrary.AppSettings.Unit));
                        
            if (_activity.SidebarContent.GetContent(SidebarContentType.Map) is MapSidebar sidebar) 
                sidebar.OnStepsChanged();
        }

        /// <summary>
        /// Событие при смене вектора направления сканирования
        /// </summary>
        public void OnMapCursorDirectionChanged(ConfigMapDirection value)
        {
            // Repeats are ignored; only the map sidebar is told, and the slice range is
            // unaffected.
            if (MainApplication.CurrentMap.Config.ShotDirection == value) return;
            MainApplication.CurrentMap.Config.ShotDirection = value;

            if (_activity.SidebarContent.GetContent(SidebarContentType.Map) is MapSidebar sidebar) 
                sidebar.OnDirectionChanged(value);
        }

        /// <summary>
        /// Событие при смене способа разметки
        /// </summary>
        public void OnMapGridChanged(ConfigMapGrid value)
        {
            var config = MainApplication.CurrentMap.Config;
            if (config.GridType == value) return;
            config.GridType = value;

            // Keeps the shot direction along the grid: a horizontal grid turns Up or Down into
            // Right, a vertical grid turns Left or Right into Down, and directions already along
            // the grid are kept. The direction is written directly, so components learn of it only
            // through the grid notifications below.
            switch (value)
            {
                case ConfigMapGrid.Horizontal when config.ShotDirection == ConfigMapDirection.Up ||
                                                   config.ShotDirection == ConfigMapDirection.Down:
                    config.ShotDirection = ConfigMapDirection.Right;
                    break;
                
                case ConfigMapGrid.Vertical when config.ShotDirection == ConfigMapDirection.Left ||
                                                 config.ShotDirection == ConfigMapDirection.Right:
                    config.ShotDirection = ConfigMapDirection.Down;                  
                    break;
            }
            
            // Bounds are reset before the sidebars and pages redraw for the new grid.
            ResetSliceBounds();

            var page = _activity.PageContent;
            var sidebar = _activity.SidebarContent;
            (sidebar.GetContent(SidebarContentType.Map) as MapSidebar)?.OnGridChanged(value);
            (sidebar.GetContent(SidebarContentType.ViewConfig) as ConfigViewSidebar)?.OnGridChanged(value);
            (sidebar.GetContent(SidebarContentType.BscanConfig) as ConfigBscanSidebar)?.OnGridChanged(value);
            (page.GetContent(PageContentType.Bscan) as BscanPage)?.OnGridChanged(value);
            (page.GetContent(PageContentType.Volume) as VolumePage)?.OnGridChanged(value);
        }
        
        /// <summary>
        /// Событие при смене количества шагов по Х
        /// </summary>
        public void OnMapSizeXChanged(double value)
        {
            // Truncated, not rounded: 7.9 becomes 7. No unit conversion is applied, unlike the
            // step sizes.
            MainApplication.CurrentMap.Config.SizeX = (int)value;
                        
            if (_activity.SidebarContent.GetContent(SidebarContentType.Map) is MapSidebar sidebar) 
                sidebar.OnSizesChanged();
        }
        
        /// <summary>
        /// Событие при смене количества шагов по У
        /// </summary>
        public void OnMapSizeYChanged(double value)
        {
            // Same truncation as the X size.
            MainApplication.CurrentMap.Config.SizeY = (int)value;

            if (_activity.SidebarContent.GetContent(SidebarContentType.Map) is MapSidebar sidebar) 
                sidebar.OnSizesChanged();
        }

        /// <summary>
        /// Количество элементов в карте сканирования изменилось
        /// </summary>
        public void OnMapItemsCountChanged(bool value)
        {
            // The sidebar content is rebuilt for the current mode; the delete handlers below call
            // this when the map's point count drops to one or fewer.
            _activity.SidebarContent.OnModeChanged(AppSettings.Mode);  
        }
        
        /// <summary>
        /// Событие при добавлении точки карты
        /// </summary>
        public void OnMapItemAdded()
        {
            // Slice bounds are reset first, then the view sidebar and both pages are told.
            ResetSliceBounds();

            if (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) is ConfigViewSidebar sidebar) 
                sidebar.OnMapItemAdded();
            if (_activity.PageContent.GetContent(PageContentType.Bscan) is BscanPage bscan) 
                bscan.OnMapItemAdded();
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volume) 
                volume.OnMapItemAdded();
        }

        /// <summary>
        /// Событие при удалении точки карты
        /// </summary>
        public void OnMapItemDeleted()
        {
            // The count is taken before deletion so the test at the end can compare before and
            // after.
            var map = MainApplication.CurrentMap;
            var count = map.Items.Count;
            var item = map.GetItem(map.CursorX, map.CursorY);
            
            // With no point under the cursor nothing is deleted and no component is told.
            if (item != null)
            {
                map.DeleteItem(item);

                ResetSliceBounds();

                if (_activity.SidebarContent.GetContent(SidebarContentType.Map) is MapSidebar sidebar)
                    sidebar.OnItemDeleted(item);
                if (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) is ConfigViewSidebar viewConfigSidebar)
                    viewConfigSidebar.OnMapItemDeleted();
                if (_activity.PageContent.GetContent(PageContentType.Bscan) is BscanPage bscanPage)
                    bscanPage.OnMapItemDeleted();
                if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volumePage)
                    volumePage.OnMapItemDeleted();
            }
            
            // Example: 2 points to 1 rebuilds the sidebar; 1 to 0, or 5 to 4, does not. Dropping
            // to one point matters because SetConfigValue and IsEnabledConfig stop limiting writes
            // to unblocked software properties once the map has at most one point.
            if (count > 1 && map.Items.Count <= 1) 
                OnMapItemsCountChanged(true);
        }

        /// <summary>
        /// Событие при удалении всех точек карты
        /// </summary>
        public void OnMapItemsDeleted()
        {
            // An empty map returns early; otherwise every point is deleted and the sidebar is
            // rebuilt at the end in every case.
            var map = MainApplication.CurrentMap;
            if (map.Items.Count <= 0) return;

            map.DeleteItems();
          
            ResetSliceBounds();
            
            if (_activity.SidebarContent.GetContent(SidebarContentType.Map) is MapSidebar sidebar) 
                sidebar.OnItemsDeleted();
            if (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) is ConfigViewSidebar viewConfigSidebar)
                viewConfigSidebar.OnMapItemDeleted();
            if (_activity.PageContent.GetContent(PageContentType.Bscan) is BscanPage bscanPage)
                bscanPage.OnMapItemDeleted();
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volumePage)
                volumePage.OnMapItemDeleted();
            
            OnMapItemsCountChanged(true);
        }
        
        /// <summary>
        /// Событие при активации позиции сканирования
        /// </summary>
        public void OnMapAreaChanged()
        {
            // Slice bounds are reset before the view sidebar and pages redraw the newly active
            // area.
            ResetSliceBounds();
            
            if (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) is ConfigViewSidebar sidebar) 
                sidebar.OnMapAreaChanged();
            if (_activity.PageContent.GetContent(PageContentType.Bscan) is BscanPage bscan) 
                bscan.OnMapAreaChanged();
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volume) 
               volume.OnMapAreaChanged();
        }
        
        /// <summary>
        /// Событие при активации точки сканирования
        /// </summary>
        public void OnMapCursorChanged()
        {
            // The cached measure, raw and reconstructed data are dropped before the pages are
            // told; item is null when no point exists at the cursor, and the pages receive that
            // null.
            var map = MainApplication.CurrentMap;          
            map.MeasureData = null;
            map.RawData = null;
            map.ReconstructedData = null;
            var item = map.GetItem(map.CursorX, map.CursorY);

            if (_activity.PageContent.GetContent(PageContentType.Bscan) is BscanPage bscan) 
                bscan.OnMapCursorChanged(item);
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volume) 
                volume.OnMapCursorChanged(item);
        }
        
        /// <summary>
        /// Событие при смене типа отображения В-наборок
        /// </summary>
        public void OnMapProjectionChanged(ConfigProjectionView value)
        {
            // Same as the B-scan projection handler, applied to the map config; the slice count
            // for the map depends on this projection too.
            var map = MainApplication.CurrentMap;
            if (map.Config.ProjectionType == value) return;
            map.Config.ProjectionType = value;
            
            ResetSliceBounds();
            (_activity.PageContent.GetContent(PageContentType.Bscan) as BscanPage)?.OnProjectionChanged(value);
            (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) as ConfigViewSidebar)?.OnProjectionChanged(value);
            _activity.SwitchUI();
        }
        
        /// <summary>
        /// Событие при смене способа вписывания
        /// </summary>
        public void OnMapFitChanged(ConfigFitMode value)
        {
            // Same as the B-scan fit handler, applied to the map config.
            var map = MainApplication.CurrentMap;
            if (map.Config.FitMode == value) return;
            map.Config.FitMode = value;
            
            (_activity.PageContent.GetContent(PageContentType.Bscan) as BscanPage)?.OnFitChanged();
        }
        
        /// <summary>
        /// Событие при смене порога
        /// </summary>
        public void OnThresholdChanged(float value)
        {
            // Goes through SetConfigValue; only the volume page receives the stored threshold.
            var newValue = (float)SetConfigValue(nameof(BscanConfig.Threshold), value);
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volumePage) 
                volumePage.OnThresholdChanged(newValue);
        }
        
        /// <summary>
        /// Событие при смене отображения сетки
        /// </summary>
        public void OnVolumeBoundingBoxChanged(bool value)
        {
            // 3D display settings live in Config3D, outside SetConfigValue, so the offline and map
            // point-count rules do not apply.
            MainApplication.Config3D.ShowVolumeBoundingBox = value;
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volumePage) 
                volumePage.OnRenderParamChanged();
        }

        /// <summary>
        /// Событие при смене отображения мини-куба
        /// </summary>
        public void OnVolumeMiniCubeChanged(bool value)
        {
            // Same pattern as the bounding box: stored, then the volume page rerenders.
            MainApplication.Config3D.ShowMiniCube = value;
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volumePage) 
                volumePage.OnRenderParamChanged();
        }
 
        /// <summary>
        /// Событие при смене типа 3D-отображения
        /// </summary>
        public void OnVolumeTypeChanged(ConfigVolumeType value)
        {
            // Repeats are ignored; both the volume page and the view sidebar follow the new type.
            if (MainApplication.Config3D.VolumeType == value) return;
            MainApplication.Config3D.VolumeType = value;

            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volumePage) 
                volumePage.OnTypeChanged(value);
            if (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) is ConfigViewSidebar viewConfigSidebar) 
                viewConfigSidebar.OnVolumeTypeChanged(value);
        }
        
        /// <summary>
        /// Событие при смене качества MIP
        /// </summary>
        public void OnVolumeMipQualityChanged(ConfigMipQuality value)
        {
            // Repeats are ignored; only the volume page is told.
            if (MainApplication.Config3D.VolumeQuality == value) return;
            MainApplication.Config3D.VolumeQuality = value;
            
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volumePage) 
                volumePage.OnMipQualityChanged(value);
        }
        
        /// <summary>
        /// Событие при смене уровня значимости данных
        /// </summary>
        public void OnVolumeIsoLevelChanged(float value)
        {
            // No equality check, so every call reaches the volume page.
            MainApplication.Config3D.VolumeLevel = value;
            
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volumePage) 
                volumePage.OnIsoLevelChanged(value);
        }

        /// <summary>
        /// Событие при смене режима представления
        /// </summary>
        public void OnRenderModeChanged(ConfigRenderMode2D value)
        {
            // The previous mode is read before the write, because afterwards the config holds the
            // new one.
            var prevMode = MainApplication.CurrentConfig.RenderMode;
            // oldValue is the stored value after the write, and it is what every component below
            // receives.
            var oldValue = (ConfigRenderMode2D)SetConfigValue(nameof(BscanConfig.RenderMode), value);
            var config = MainApplication.CurrentConfig;
            
            // Leaving Range mode with a one-slice range (start equal to end) widens it so it ends
            // on the same slice but starts one earlier: 5..5 becomes 4..5, and 0..0, where start
            // would go negative, becomes 0..1.
            if (prevMode == ConfigRenderMode2D.Range && oldValue != ConfigRenderMode2D.Range &&
                config.SliceStartIndex == config.SliceEndIndex)
            {
                var sliceFrom = config.SliceStartIndex - 1;
                var sliceTo = config.SliceEndIndex;
                if (sliceFrom < 0)
                {
                    sliceFrom = 0;
                    sliceTo = 1;
                }
                
                SetConfigValue(nameof(BscanConfig.SliceStartIndex), sliceFrom);
                SetConfigValue(nameof(BscanConfig.SliceEndIndex), sliceTo);
            }
            
            if (_activity.PageContent.GetContent(PageContentType.Bscan) is BscanPage bscanPage)
                bscanPage.OnMatrixRenderChanged(oldValue);
            
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volumePage) 
                volumePage.OnMatrixRenderChanged(oldValue);
            
            if (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) is ConfigViewSidebar viewConfigSidebar) 
                viewConfigSidebar.OnMatrixRenderChanged(oldValue);
        }
        
        /// <summary>
        /// Событие при смене диапазона представления
        /// </summary>
        public void OnRangeChanged(int @from, int to)
        {
            var mode = AppSettings.Mode;
            var config = MainApplication.CurrentConfig;
            // Proceeds in map mode, or in B-scan and crack modes when the measurement mode is
            // Matrix; && binds tighter than ||, so a B-scan in Array mode returns here and ignores
            // the range.
            if ((mode != ModeOption.Bscan && mode != ModeOption.Crack || 
                config.MeasurementMode != ConfigMeasurementMode.Matrix) && mode != ModeOption.Map) return;
            
            // Bounds are stored as given, without checking that from is at most to or within
            // GetMaxSliceIndex.
            SetConfigValue(nameof(BscanConfig.SliceStartIndex), from);
            SetConfigValue(nameof(BscanConfig.SliceEndIndex), to);
            
            if (_activity.PageContent.GetContent(PageContentType.Bscan) is BscanPage bscanPage)
                bscanPage.OnSeekbarValueChanged(from, to);
            if (_activity.PageContent.GetContent(PageContentType.Volume) is VolumePage volumePage) 
                volumePage.OnSeekbarValueChanged(from, to);
            if (_activity.SidebarContent.GetContent(SidebarContentType.ViewConfig) is ConfigViewSidebar viewConfigSidebar) 
                viewConfigSidebar.OnSeekbarValueChanged(from, to);
        }

        /// <summary>
        /// Сброс В-наборки
        /// </summary>
        protected void ResetBscan()
        {
            // Reloads the B-scan, then calls BscanConfig.Copy with GlobalConfig and the B-scan's
            // config. Nothing is notified here: callers in this class follow with OnBscanChanged,
            // SwitchUI or their own callback.
            var bscan = MainApplication.CurrentBscan;
            bscan.Load();
            BscanConfig.Copy(MainApplication.GlobalConfig, bscan.Config);
        }

        /// <summary>
        /// Сброс трещин
        /// </summary>
        protected void ResetCrack()
        {
            // Same as the B-scan reset, for the crack measurement.
            var bscan = MainApplication.CurrentCrack;
            bscan.Load();
            BscanConfig.Copy(MainApplication.GlobalConfig, bscan.Config);
        }

        /// <summary>
        /// Сброс карты
        /// </summary>
        protected void ResetMap()
        {
            // Same reset for the map, through Load rather than LoadWithClear.
            var map = MainApplication.CurrentMap;
            map.Load();
            BscanConfig.Copy(MainApplication.GlobalConfig, map.Config);
        }
        
        /// <summary>
        /// The reset runs on the calling thread; only the page refresh goes to the UI thread, and
        /// onComplete fires after both pages have finished.
        /// </summary>
        public void ResetBscanToRealtime(Action onComplete = null)
        {
            ResetBscan();
            _activity.RunOnUiThread(() => { OnBscanChanged(onComplete); });
        }
        
        /// <summary>
        /// Crack counterpart of the B-scan realtime reset.
        /// </summary>
        public void ResetCrackToRealtime(Action onComplete = null)
        {
            ResetCrack();
            _activity.RunOnUiThread(() => { OnCrackChanged(onComplete); });
        }
        
        /// <summary>
        /// Map counterpart of the B-scan realtime reset.
        /// </summary>
        public void ResetMapToRealtime(Action onComplete = null)
        {
            ResetMap();
            _activity.RunOnUiThread(() => { OnMapChanged(onComplete); });
        }
        
        /// <summary>
        /// Runs only with storage permission and when a default map exists. The current map is
        /// loaded first, then the default; a null config ends here, and a default with at most one
        /// point is deleted without asking.
        /// </summary>
        public void CheckDefaultMap()
        {
            if (!Permissions.CheckStoragePermission(_activity)) return;
            if (!MeasureMap.CheckDefault()) return;
            MainApplication.CurrentMap.Load();
            
            var config = MeasureMap.LoadDefault();
            if (config == null) return;
            if (config.Items.Count <= 1)
            {
                MeasureMap.DeleteDefault();
                return;
            }

            // The dialog cannot be cancelled, so the user must answer yes or no.
            var builder = new Alert.Builder(_activity)
                .SetCancelable(false)
                .SetText(_activity.GetText(Resource.String.Jalbetor_4_0_AutoDataSave))
                .SetPositiveButton(_activity.GetText(Resource.String.Jalbetor_4_0_YesText),
                    dialog =>
                    {
                        // The name is the prefix followed by whole seconds elapsed in UTC since a
                        // fixed date in the code; the int cast drops the fraction, so 1234.9
                        // seconds gives auto-saved_1234.
                        var autoName = $"auto-saved_{(int) DateTime.UtcNow.Subtract(new DateTime(2020, 1, 1)).TotalSeconds}";
                        MeasureMap.SaveDefault(autoName);
                        
                        // After saving, realtime mode is entered for whatever mode is current, the
                        // map panel switches to its list and the list refreshes; the map list
                        // sidebar must exist for the cast.
                        OnDisableOffline();
                        OnMapPanelChanged(MapPanelOption.List, true);
                        ((MapListSidebar) _activity.SidebarContent.GetContent(SidebarContentType.MapList)).RefreshList();
                        
                        dialog.Hide();
                    })
                .SetNegativeButton(_activity.GetText(Resource.String.Jalbetor_4_0_NoText),
                    dialog =>
                    {
                        // No discards the default map, and nothing else changes.
                        MeasureMap.DeleteDefault();
                        dialog.Hide();
                    });
            
            
            builder.Create(false).Show();
        }
        
        /// <summary>
        /// Unlike the map, a default B-scan is deleted without asking whenever storage permission
        /// is granted.
        /// </summary>
        public void CheckDefaultBscan()
        {
            if (!Permissions.CheckStoragePermission(_activity)) return;            
            MeasureBscan.DeleteDefault();
        }
        
        /// <summary>
        /// Same for the crack measurement: deleted without asking when permission is granted.
        /// </summary>
        public void CheckDefaultCrack()
        {
            if (!Permissions.CheckStoragePermission(_activity)) return;
            MeasureCrack.DeleteDefault();
        }
        
        /// <summary>
        /// Precondition: the current B-scan must be the default one, or this throws. Without
        /// storage permission or without both raw and measured data, the B-scan is reset and
        /// onComplete runs at once, with no dialog.
        /// </summary>
        public void CheckRealtimeBscan(Action onComplete = null)
        {
            var bscan = MainApplication.CurrentBscan;
            if (!bscan.IsDefault) throw new Exception("This method was called from wrong spot");
            
            if (!Permissions.CheckStoragePermission(_activity) || bscan.RawData == null || 
                bscan.MeasureData == null)
            {
                ResetBscan();
                onComplete?.Invoke();
                return;
            }
            
            // Both answers end in ResetBscanToRealtime with the same onComplete, so the caller's
            // continuation runs after the pages refresh whichever button is pressed; only what
            // happens to the data differs.
            var builder = new Alert.Builder(_activity)
                .SetCancelable(false)
                .SetText(_activity.GetText(Resource.String.Jalbetor_4_0_AutoDataSave))
                .SetPositiveButton(_activity.GetText(Resource.String.Jalbetor_4_0_YesText),
                    dialog =>
                    {
                        var autoName = $"auto-saved_{(int) DateTime.UtcNow.Subtract(new DateTime(2020, 1, 1)).TotalSeconds}";
                        bscan.Save(autoName);
                        
                        ((BscanListSidebar) _activity.SidebarContent.GetContent(SidebarContentType.BscanList)).RefreshList();
                        ResetBscanToRealtime(onComplete);
                        
                        dialog.Hide();
                    })
                .SetNegativeButton(_activity.GetText(Resource.String.Jalbetor_4_0_NoText),
                    
                    dialog =>
                    {
                        // No deletes the stored default before resetting.
                        MeasureBscan.DeleteDefault();
                        ResetBscanToRealtime(onComplete);
                        
                        dialog.Hide();
                    });
            
            builder.Create(false).Show();
        }
        
        /// <summary>
        /// Crack counterpart of the B-scan check, with the same precondition and the same two
        /// answers.
        /// </summary>
        public void CheckRealtimeCrack(Action onComplete = null)
        {
            var bscan = MainApplication.CurrentCrack;
            if (!bscan.IsDefault) throw new Exception("This method was called from wrong spot");
            
            if (!Permissions.CheckStoragePermission(_activity) || bscan.RawData == null || 
                bscan.MeasureData == null)
            {
                ResetCrack();
                onComplete?.Invoke();
                return;
            }

            var builder = new Alert.Builder(_activity)
                .SetCancelable(false)
                .SetText(_activity.GetText(Resource.String.Jalbetor_4_0_AutoDataSave))
                .SetPositiveButton(_activity.GetText(Resource.String.Jalbetor_4_0_YesText),
                    dialog =>
                    {
                        var autoName = $"auto-saved_{(int) DateTime.UtcNow.Subtract(new DateTime(2020, 1, 1)).TotalSeconds}";
                        bscan.Save(autoName);
                        
                        ((CrackListSidebar) _activity.SidebarContent.GetContent(SidebarContentType.CrackList)).RefreshList();
                        ResetCrackToRealtime(onComplete);
                        
                        dialog.Hide();
                    })
                .SetNegativeButton(_activity.GetText(Resource.String.Jalbetor_4_0_NoText),
                    
                    dialog =>
                    {
                        MeasureCrack.DeleteDefault();
                        ResetCrackToRealtime(onComplete);
                        
                        dialog.Hide();
                    });
            
            builder.Create(false).Show();
        }
        
        /// <summary>
        /// Map counterpart; here the no-dialog path is taken when the map has no points rather than
        /// when data arrays are missing.
        /// </summary>
        public void CheckRealtimeMap(Action onComplete = null)
        {
            var map = MainApplication.CurrentMap;
            if (!map.IsDefault) throw new Exception("This method was called from wrong spot");
            
            if (!Permissions.CheckStoragePermission(_activity) || map.Items.Count <= 0)
            {
                ResetMap();
                onComplete?.Invoke();
                return;
            }

            var builder = new Alert.Builder(_activity)
                .SetCancelable(false)
                .SetText(_activity.GetText(Resource.String.Jalbetor_4_0_AutoDataSave))
                .SetPositiveButton(_activity.GetText(Resource.String.Jalbetor_4_0_YesText),
                    dialog =>
                    {
                        var autoName = $"auto-saved_{(int) DateTime.UtcNow.Subtract(new DateTime(2020, 1, 1)).TotalSeconds}";
                        map.Save(autoName);
                        
                        ((MapListSidebar) _activity.SidebarContent.GetContent(SidebarContentType.MapList)).RefreshList();
                        ResetMapToRealtime(onComplete);
                        
                        dialog.Hide();
                    })
                .SetNegativeButton(_activity.GetText(Resource.String.Jalbetor_4_0_NoText),
                    
                    dialog =>
                    {
                        MeasureMap.DeleteDefault();
                        ResetMapToRealtime(onComplete);
                        
                        dialog.Hide();
                    });
            
            builder.Create(false).Show();
        }

        /// <summary>
        /// Загружает фейковые данные
        /// </summary>
        public void LoadFakeData(bool silent = false)
        {
            // The page container is captured before the worker starts and used by both UI
            // callbacks.
            var page = _activity.PageContent;
            
            // The overlay is shown only when not silent, and the same flag decides whether it is
            // hidden at the end.
            if (!silent) _activity.ShowLoading(_activity.GetText(Resource.String.Jalbetor_4_0_Benchmark));
            // The file reading runs on a thread-pool thread; button changes and the overlay are
            // marshalled back to the UI thread.
            ThreadPool.QueueUserWorkItem(delegate
            {
                Log.Debug("Start data loading...");
                // Disabling is posted, so it may run after loading has begun; the buttons come
                // back only after both buffers are assigned.
                _activity.RunOnUiThread(() =>
                {
                    (page.GetContent(PageContentType.Bscan) as BscanPage)?.EnableDoButton(false);
                    (page.GetContent(PageContentType.Volume) as VolumePage)?.EnableDoButton(false);
                });
                // The array buffer holds 4096 by 28 = 114,688 values and the matrix buffer 4096 by
                // 1024 = 4,194,304. They are assigned one after the other, so a check that needs
                // both non-null, as in the resume and emulation handlers, sees them missing until
                // the second assignment.
                MainApplication.ArrayFakeData = LoadFakeData(Resource.Raw.Array, 4096, 28);
                MainApplication.MatrixFakeData = LoadFakeData(Resource.Raw.Matrix, 4096, 1024);
                Log.Debug("Finished loading data");
                _activity.RunOnUiThread(() =>
                {
                    (page.GetContent(PageContentType.Bscan) as BscanPage)?.EnableDoButton(true);
                    (page.GetContent(PageContentType.Volume) as VolumePage)?.EnableDoButton(true);
                    if (!silent) _activity.HideLoading();
                });
            });
        }

        /// <summary>
        /// Загрузка дамп-данных
        /// </summary>
        private float[] LoadFakeData(int resourceId, int width, int height)
        {
            // Reads width times height 16-bit values, two bytes each: 4096 by 28 reads 229,376
            // bytes.
            float[] floatArray = new float[width * height];
            using (System.IO.Stream stream = _activity.Resources.OpenRawResource(resourceId))
            using (var binaryReader = new System.IO.BinaryReader(stream))
            {
                // ReadBytes returns fewer bytes at the end of the stream; entries past them stay
                // zero.
                var bytes = binaryReader.ReadBytes(floatArray.Length * 2);
                short[] shortArray = new short[floatArray.Length];
                // BlockCopy lays the bytes into shorts in the platform's byte order; Array.Copy
                // then widens each short to a float with the same value, so -3 becomes -3.0f.
                Buffer.BlockCopy(bytes, 0, shortArray, 0, bytes.Length);
                Array.Copy(shortArray, floatArray, floatArray.Length);
            }
            return floatArray;
        }

        /// <summary>
        /// Sets the slice range to the full span for the current mode, 0 up to GetMaxSliceIndex: a
        /// slice count of 64 outside the C-scan projection gives 0..63. Goes through
        /// SetConfigValue, so offline and map point-count rules apply.
        /// </summary>
        private void ResetSliceBounds()
        {
            var count = GetMaxSliceIndex();
            
            SetConfigValue("SliceStartIndex", 0);
            SetConfigValue("SliceEndIndex", count);
        }
        
        /// <summary>
        /// Прописывает значение конфига в менеджер данных
        /// </summary>
        public static object SetConfigValue(string configName, object value)
        {
            // Reads and writes only shared static state. Names absent from BscanConfig throw, and
            // a value of the wrong type makes PropertyInfo.SetValue throw. Returns the stored
            // value boxed, which callers cast back.
            var config = MainApplication.GlobalConfig;
            var property = typeof(BscanConfig).GetProperty(configName);
            if (property == null) throw new Exception("Bad configuration property name: " + configName);
            
            switch (AppSettings.Mode)
            {
                case ModeOption.Bscan:
                case ModeOption.Crack:
                    // Crack and B-scan share this path; the ternary picks which measurement is
                    // written.
                    var bscan = AppSettings.Mode == ModeOption.Crack
                        ? MainApplication.CurrentCrack
                        : MainApplication.CurrentBscan;
                    
                    // Written to the measurement's own config in every case; mirrored to
                    // GlobalConfig only in realtime, so offline edits stay with the loaded
                    // measurement.
                    property.SetValue(bscan.Config, value);
                    
                    if (!bscan.Config.OfflineMode)
                        property.SetValue(config, value);
                    
                    // Properties marked with HardwareAttribute reload the measurement right away;
                    // other properties do not.
                    if (property.IsDefined(typeof(HardwareAttribute), false))
                        bscan.Load();

                    return property.GetValue(bscan.Config);

                case ModeOption.Map:
                    var map = MainApplication.CurrentMap;
                    // A map with at most one point accepts any property, like the B-scan path, but
                    // is never reloaded here.
                    if (map.Items.Count <= 1)
                    {
                        property.SetValue(map.Config, value);
                        if (!map.Config.OfflineMode)
                            property.SetValue(config, value);
                    }
                    else
                    {
                        // With several points only properties carrying SoftwareAttribute with
                        // Blocked false are written; any other property, such as a hardware one,
                        // is left as is and its current value returned.
                        var writable = false;
                        if (property.IsDefined(typeof(SoftwareAttribute), false))
                        {
                            var attribute = (SoftwareAttribute) 
                                property.GetCustomAttributes(typeof(SoftwareAttribute), false).FirstOrDefault();
                            if (attribute != null && !attribute.Blocked)
                                writable = true;
                        }

                        if (writable)
                        {                      
                            property.SetValue(map.Config, value);
                            if (!map.Config.OfflineMode)
                                property.SetValue(config, value);
                        }
                    }

                    return property.GetValue(map.Config);
            }
            
            // Modes outside the three cases write straight into GlobalConfig and return its value.
            property.SetValue(config, value);
            return property.GetValue(config);
        }
        
        /// <summary>
        /// Проверяет, есть ли доступ к значению конфига
        /// </summary>
        public static bool IsEnabledConfig(string configName, Type typeObject=null)
        {
            // typeObject lets callers check another config type, with BscanConfig as the default.
            // An unknown name returns true, unlike SetConfigValue, which throws.
            var type = typeObject != null ? typeObject : typeof(BscanConfig);
            var property = type.GetProperty(configName);
            
            if (property == null) return true;
            var hardware = property.IsDefined(typeof(HardwareAttribute), false);
                            
            switch (AppSettings.Mode)
            {
                case ModeOption.Bscan:
                case ModeOption.Crack:
                    // B-scan and crack read CurrentConfig's offline flag: realtime enables
                    // everything, offline disables only hardware properties.
                    var bscan = MainApplication.CurrentConfig;
                    if (!bscan.OfflineMode) return true;
                    if (hardware) return false;
                    break;

                case ModeOption.Map:
                    var map = MainApplication.CurrentMap;
                    // A map with more than one point enables only unblocked software properties,
                    // the same ones SetConfigValue will write.
                    if (map.Items.Count > 1)
                    {
                        if (property.IsDefined(typeof(SoftwareAttribute), false))
                        {
                            var attribute = (SoftwareAttribute) 
                                property.GetCustomAttributes(typeof(SoftwareAttribute), false).FirstOrDefault();
                            if (attribute != null && !attribute.Blocked) return true;
                        }
                        return false;
                    }
                    
                    // Otherwise a map behaves like a B-scan: offline disables hardware properties.
                    if (map.Config.OfflineMode && hardware) return false;
                    break;
            }
            // Example: an offline map with one point gives true for a software property and false
            // for a hardware one.
            return true;
        }
        
        /// <summary>
        /// Highest valid slice index for the current mode: the number of slices minus one.
        /// </summary>
        public static int GetMaxSliceIndex()
        {
            // Starts at 1, so a mode outside the cases yields 0.
            var count = 1;                  
            switch (AppSettings.Mode)
            {
                case ModeOption.Bscan:
                case ModeOption.Crack:
                    var config = MainApplication.CurrentConfig;
                    // The C-scan projection counts SaftConfig.ImageHeight rows, other projections
                    // use config.SliceCount; an ImageHeight of 256 gives 255.
                    count = config.ProjectionType == ConfigProjectionView.CScan
                        ? SaftConfig.ImageHeight
                        : config.SliceCount;
                    break;
                
                case ModeOption.Map:
                    var map = MainApplication.CurrentMap;
                    // For the map, the C-scan projection uses the texture height; otherwise the
                    // depth (Z) of the selected area in pixels, truncated: 40.7 becomes 40, giving
                    // 39.
                    count = map.Config.ProjectionType == ConfigProjectionView.CScan
                        ? map.Config.TextureHeight
                        : (int)map.AreaSizeInPx(map.SelectedDataArea).Z;
                    break;
            }
            
            // A count of 0 gives -1, which ResetSliceBounds then stores as the end index.
            return count - 1;
        }
    }
}
