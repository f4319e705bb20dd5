using System;
using System.Drawing;
using Android.App;
using Android.Runtime;
using Jalbetor.Classes;
using AppSettings = Jalbetor.Utils.AppSettings;

namespace Jalbetor
{
    /// <summary>
    /// The app's process-wide state: the live or opened records of each mode, the configs and the
    /// report. OnCreate fills it from the stored settings before any activity starts.
    /// </summary>
    [Application]
    public class MainApplication : CoreLibrary.Application
    {
        /// <summary>
        /// Reconstructed image size used while no size is stored.
        /// </summary>
        private static readonly Size DEFAULT_SHOT_SIZE = new Size(256, 128);

        /// <summary>
        /// True until the splash has handed over to the main screen in this process.
        /// </summary>
        public static bool FirstSplashLaunch { get; set; } = true;

        /// <summary>
        /// True until the main screen has been resumed behind an accepted licence in this process.
        /// </summary>
        public static bool FirstMainLaunch { get; set; } = true;

        /// <summary>
        /// Width and height in pixels of a reconstructed image. Set before any config is built,
        /// because every config derives its resolution from it.
        /// </summary>
        public static Size ShotSize { get; private set; } = DEFAULT_SHOT_SIZE;

        /// <summary>
        /// The largest size in pixels that a plot can cover: the stored size, else the screen.
        /// </summary>
        public static Size MaxSize { get; private set; }

        /// <summary>
        /// The live measuring config, restored from the settings and stored again on stop.
        /// </summary>
        public static BscanConfig GlobalConfig { get; private set; }

        public static MeasureBscan CurrentBscan { get; private set; }

        public static MeasureCrack CurrentCrack { get; private set; }

        public static MeasureMap CurrentMap { get; private set; }

        public static AscanConfig ConfigAscan { get; private set; }

        public static UIConfig ConfigUI { get; private set; }

        public static VolumeConfig Config3D { get; private set; }

        /// <summary>
        /// The stored units of the device pair; written back when the main screen stops.
        /// </summary>
        public static ConnectionConfig ConfigConnection { get; private set; }

        public static Reporting Report { get; private set; }

        public static MeasureManager MeasureManager { get; private set; }

        /// <summary>
        /// Emulation samples, null until ConfigManager.LoadFakeData has read them.
        /// </summary>
        public static float[] ArrayFakeData { get; set; }

        public static float[] MatrixFakeData { get; set; }

        /// <summary>
        /// The config of the record that the current mode shows; A-scan and Setup use the live one.
        /// </summary>
        public static BscanConfig CurrentConfig
        {
            get
            {
                switch (AppSettings.Mode)
                {
                    case ModeOption.Bscan:
                        return CurrentBscan.Config;
                    case ModeOption.Crack:
                        return CurrentCrack.Config;
                    case ModeOption.Map:
                        return CurrentMap.Config;
                    default:
                        return GlobalConfig;
                }
            }
        }

        /// <summary>
        /// True while the current mode shows an opened record instead of live data.
        /// </summary>
        public static bool OfflineMode => CurrentConfig.OfflineMode;

        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer) { }

        public override void OnCreate()
        {
            base.OnCreate();

            if (AppSettings.ReconstructedWidth > 0 && AppSettings.ReconstructedHeight > 0)
                ShotSize = new Size(AppSettings.ReconstructedWidth, AppSettings.ReconstructedHeight);

            var metrics = Resources.DisplayMetrics;
            MaxSize = new Size(AppSettings.MaxWidth > 0 ? AppSettings.MaxWidth : metrics.WidthPixels,
                AppSettings.MaxHeight > 0 ? AppSettings.MaxHeight : metrics.HeightPixels);

            GlobalConfig = AppSettings.ReconstructionConfig;
            ConfigConnection = AppSettings.ConnectionConfig;
            ConfigAscan = new AscanConfig();
            ConfigUI = new UIConfig();
            Config3D = new VolumeConfig();

            // The live records start from the live config, as after a reset to live work.
            CurrentBscan = new MeasureBscan();
            CurrentCrack = new MeasureCrack();
            CurrentMap = new MeasureMap();
            BscanConfig.Copy(GlobalConfig, CurrentBscan.Config);
            BscanConfig.Copy(GlobalConfig, CurrentCrack.Config);
            BscanConfig.Copy(GlobalConfig, CurrentMap.Config);

            Report = new Reporting();
            MeasureManager = new MeasureManager();
        }
    }
}
