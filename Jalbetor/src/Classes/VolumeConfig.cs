/*
 * Holds volume display settings; Sampling is computed from VolumeQuality rather than stored, and
 * the constructor calls Reset so new instances start at Fine quality, MIP type and level 50.
 */
using Jalbetor.Utils;

namespace Jalbetor.Classes
{
    public class VolumeConfig
    {
        public VolumeConfig()
        {
            Reset();
        }

        [Software]
        public ConfigVolumeType VolumeType { get; set; }

        [Software]
        public ConfigMipQuality VolumeQuality { get; set; }

        /// <summary>
        /// Each named quality doubles the value: Standard 64, Fine 128, ExtraFine 256; any other
        /// quality gives 32, so the Reset default of Fine yields 128.
        /// </summary>
        public float Sampling
        {
            get
            {
                switch (VolumeQuality)
                {
                    case ConfigMipQuality.Standard:
                        return 64;
                    case ConfigMipQuality.Fine:
                        return 128;
                    case ConfigMipQuality.ExtraFine:
                        return 256;
                    default:
                        return 32;
                }
            }
        }

        [Software]
        public float VolumeLevel { get; set; }

        public bool ShowVolumeBoundingBox { get; set; }

        public bool ShowMiniCube { get; set; }

        public void Reset()
        {
            VolumeQuality = ConfigMipQuality.Fine;
            VolumeType = ConfigVolumeType.MIP;
            VolumeLevel = 50;
            ShowVolumeBoundingBox = true;
            ShowMiniCube = true;
        }
    }
}
