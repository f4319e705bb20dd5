/*
 * Holds the option each UI panel shows plus two flags for data emulation and benchmarking; the
 * constructor calls Reset, so a new instance starts from Reset's defaults.
 */
namespace Jalbetor.Classes
{
    public class UIConfig
    {
        public UIConfig()
        {
            Reset();
        }

        public AscanPanelOption AscanPanel { get; set; }
        public BscanPanelOption BscanPanel { get; set; }
        public CrackPanelOption CrackPanel { get; set; }
        public MapPanelOption MapPanel { get; set; }
        public SetupPanelOption SetupPanel { get; set; }

        public bool EmulateData { get; set; }
        public bool DoBenchmark { get; set; }

        /// <summary>
        /// Calling Reset later returns every property to the same values a new instance starts
        /// with.
        /// </summary>
        public void Reset()
        {
            SetupPanel = SetupPanelOption.System;
            AscanPanel = AscanPanelOption.AscanConfig;
            BscanPanel = BscanPanelOption.None;
            CrackPanel = CrackPanelOption.None;
            MapPanel = MapPanelOption.Map;

            EmulateData = false;
            DoBenchmark = false;
        }
    }
}
