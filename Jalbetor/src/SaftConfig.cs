/*
 * Holds the reconstruction settings and the fixed constants of an 8×4 sensor grid, and builds
 * lookup tables and a filter kernel from them. SaftConfig instances are serialized through
 * DataContract and Json attributes. Most setters clamp their input, the two filter setters rebuild
 * GaussTransferData, and the zoom and pan setters call UpdateSize to recompute SaftArea and
 * SaftResolution. Image dimensions are read live from MainApplication.ShotSize rather than stored.
 * SaftMath holds static builders for the Gauss kernel, the sensor coordinates and the sensor-pair
 * tables, and FFTOptions carries size, direction and count for an FFT call.
 */
using Android.Graphics;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Compute;
using Jalbetor.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor
{
    [DataContract]
    public class SaftConfig
    {
        /// <summary>
        /// The sensors form a grid of 8 columns by 4 rows; SaftMath numbers them row by row as y*8
        /// + x, giving indices 0 to 31.
        /// </summary>
        public const int SENSOR_COUNT_X = 8;
        public const int SENSOR_COUNT_Y = 4;
        public const int SENSOR_COUNT = SENSOR_COUNT_X * SENSOR_COUNT_Y;    // 32
        public const int MATRIX_SENSOR_COUNT = SENSOR_COUNT;

        public const float SENSOR_STEP = 25f;

        public const int VECTOR_LENGTH = 4096;
        public const int MIN_VECTOR_LENGTH = 1024;
        public const int ARRAY_VECTOR_COUNT = 28;
        /// <summary>
        /// 4096 × 28 = 114688 samples for array data and 4096 × 1024 = 4194304 for matrix data.
        /// </summary>
        public const int ARRAY_DATA_SIZE = VECTOR_LENGTH * ARRAY_VECTOR_COUNT;
        public const int MATRIX_VECTOR_COUNT = 1024;
        public const int MATRIX_DATA_SIZE = VECTOR_LENGTH * MATRIX_VECTOR_COUNT;
        public const int MATRIX_MAX_SLICE_COUNT = 41;

        public const int ADC_FREQUENCY = 1_000_000;
        public const int FILTER_LENGTH = 128;

        public const int VELOCITY_MIN = 1000;
        public const int VELOCITY_MAX = 9999;

        public const int INPUT_DATA_LEVEL = 2047;
        public const int OUTPUT_DATA_LEVEL = 256;
        public const float MTA_DATA_FACTOR = 4.24f;

        /// <summary>
        /// Gives 9 noise records, so the self-check lengths below are 9 × 131072 = 1179648 noise
        /// samples plus 32 × 131072 = 4194304 signal samples, 5373952 in total.
        /// </summary>
        protected const int NOISE_COUNT = (1 + 4 + 4);

        public const int SELFCHECK_NOISE_LENGTH = NOISE_COUNT * 131072;
        public const int SELFCHECK_SIGNALS_LENGTH = SENSOR_COUNT * 131072;
        public const int SELFCHECK_DATA_LENGTH = SELFCHECK_NOISE_LENGTH + SELFCHECK_SIGNALS_LENGTH;

        /// <summary>
        /// Nine colour stops at keys 0 to 100 in steps of 12.5, running from opaque black through
        /// blue, cyan and green to yellow and red.
        /// </summary>
        public static readonly Dictionary<double, Color> COLOR_TABLE = new Dictionary<double, Color>
        {
            { 0.0, Color.Argb(255, 0, 0, 0) },
            { 12.5, Color.Argb(255, 0, 0, 127) },
            { 25.0, Color.Argb(255, 0, 0, 255) },
            { 37.5, Color.Argb(255, 0, 127, 255) },
            { 50.0, Color.Argb(255, 0, 255, 255) },
            { 62.5, Color.Argb(255, 0, 255, 127) },
            { 75.0, Color.Argb(255, 0, 255, 0) },
            { 87.5, Color.Argb(255, 255, 255, 0) },
            { 100.0, Color.Argb(255, 255, 0, 0) }
        };

#pragma warning disable CA1416
        public static readonly System.Drawing.Color CLEAR_COLOR = System.Drawing.Color.FromArgb(COLOR_TABLE[0.0].ToArgb());
#pragma warning restore CA1416

        /// <summary>
        /// Read from MainApplication.ShotSize on every access, so callers see size changes without
        /// any reset; VolumeStore reads these as well.
        /// </summary>
        public static int ImageWidth => MainApplication.ShotSize.Width;

        public static int ImageHeight => MainApplication.ShotSize.Height;




        [DataMember]
        [JsonProperty("color_gain")]
        [Software]
        public int ColorGain
        {
            // Stored in _digitalGain and clamped to 0–60, so 75 is kept as 60 and -5 as 0.
            get => _digitalGain;
            set => _digitalGain = MathHelper.Clamp(value, 0, 60);
        }


        [DataMember]
        [JsonProperty("image_smoothing")]
        [Software(Blocked = true)]
        public ConfigFilter2D Smoothing { get; set; }

        public int KernelSize
        {
            get
            {
                // Maps the smoothing level to a kernel width: Weak gives 5, Medium 9, Strong 17
                // and any other value 0.
                switch (Smoothing)
                {
                    case ConfigFilter2D.Weak: return 5;
                    case ConfigFilter2D.Medium: return 9;
                    case ConfigFilter2D.Strong: return 17;
                    default: return 0;
                }
            }
        }


        [DataMember]
        [JsonProperty("use_computed_velocity")]
        [Software(Blocked = true)]
        public bool UseMeasuredValues { get; set; }

        [DataMember]
        [JsonProperty("material_velocity")]
        [Software(Blocked = true)]
        public int MaterialSpeed
        {
            get => _materialSpeed;
            set => _materialSpeed = MathHelper.Clamp(value, VELOCITY_MIN, VELOCITY_MAX);
        }

        [DataMember]
        [JsonProperty("operating_frequency")]
        [Hardware]
        [Software(Blocked = true)]
        public int FilterFrequency
        {
            get => _frequency;
            set
            {
                // Clamped to 10–100. Each filter setter rebuilds the kernel from the current pair
                // of fields, both multiplied by VELOCITY_MIN, so the defaults 25 and 50 lead to
                // CalculateGaussTransferFunction(25000, 50000) whichever of the two is set last.
                _frequency = MathHelper.Clamp(value, 10, 100);
                GaussTransferData = SaftMath.CalculateGaussTransferFunction(_bandwidth * VELOCITY_MIN, _frequency * VELOCITY_MIN);
            }
        }

        [DataMember]
        [JsonProperty("filter_bandwidth")]
        [Software(Blocked = true)]
        public int FilterBandwidth
        {
            get => _bandwidth;
            set
            {
                _bandwidth = MathHelper.Clamp(value, 15, 25);
                GaussTransferData = SaftMath.CalculateGaussTransferFunction(_bandwidth * VELOCITY_MIN, _frequency * VELOCITY_MIN);
            }
        }

        [DataMember]
        [JsonProperty("do_sw_compensation")]
        [Software(Blocked = true)]
        public bool UseSWCompensation { get; set; }

        [DataMember]
        [JsonProperty("zoom_factor")]
        [Software(Blocked = true)]
        public int ZoomFactor
        {
            get => _zoomFactor;
            set
            {
                // Clamped to a valid ZoomRanges index. The existing pan index is then pulled into
                // the new ±PanRanges bound before the area is recomputed; zoom 8 has bound 0, for
                // example, so the pan becomes 0.
                _zoomFactor = MathHelper.Clamp(value, 0, ZoomRanges.Length - 1);
                if (_panIndex > PanRanges[_zoomFactor])
                    _panIndex = PanRanges[_zoomFactor];
                else if (_panIndex < -PanRanges[_zoomFactor])
                    _panIndex = -PanRanges[_zoomFactor];
                UpdateSize();
            }
        }

        [DataMember]
        [JsonProperty("pan_index")]
        [Software(Blocked = true)]
        public int PanIndex
        {
            get => _panIndex;
            set
            {
                // The bound comes from the zoom factor current at assignment, so at zoom 3 (bound
                // 3) a value of 5 is stored as 3.
                var max = PanRanges[_zoomFactor];
                _panIndex = MathHelper.Clamp(value, -max, max);
                UpdateSize();
            }
        }

        [DataMember]
        [JsonProperty("array_mode")]
        [Hardware]
        public ConfigMeasurementMode MeasurementMode
        {
            // In Crack mode the mode always reads as Matrix and assignments are dropped, leaving
            // the value stored for other modes untouched.
            get => AppSettings.Mode == ModeOption.Crack ? ConfigMeasurementMode.Matrix : _measurementMode;
            set
            {
                if (AppSettings.Mode != ModeOption.Crack)
                    _measurementMode = value;
            }
        }

        [DataMember]
        [JsonProperty("matrix_step")]
        [Software(Blocked = true)]
        public ConfigMatrixQualityMode MatrixQuality { get; set; }



        [Software(Blocked = true)]
        public int TractDelay { get; set; }

        [Software]
        public float Threshold { get; set; }

        [Software]
        public ConfigRenderMode2D RenderMode { get; set; }

        public bool CrackDetection => AppSettings.Mode == ModeOption.Crack;

        public float MatrixReconstructStep
        {
            get
            {
                switch (MatrixQuality)
                {
                    case ConfigMatrixQualityMode.Fine: return 2.5f;
                    case ConfigMatrixQualityMode.Normal: return 5f;
                    default: return 0;
                }
            }
        }

        public int MatrixSliceCount
        {
            get
            {
                // Fine quality uses MATRIX_MAX_SLICE_COUNT (41) slices, Normal 21 and any other
                // value a single slice; the reconstruct step above is 2.5, 5 or 0 in the same way.
                switch (MatrixQuality)
                {
                    case ConfigMatrixQualityMode.Fine: return MATRIX_MAX_SLICE_COUNT;
                    case ConfigMatrixQualityMode.Normal: return 21;
                    default: return 1;
                }
            }
        }

        /// <summary>
        /// Depth is used only for Matrix measurement with more than one slice, and otherwise
        /// SliceCount falls back to 1. Array mode gives 1 and Matrix at Normal quality gives 21;
        /// Crack mode always counts as Matrix here.
        /// </summary>
        public bool MatrixDeepCalculation =>
            MeasurementMode == ConfigMeasurementMode.Matrix &&
            MatrixSliceCount > 1;

        public int SliceCount => MatrixDeepCalculation ? MatrixSliceCount : 1;


        [Software]
        public int ComputedMaterialSpeed { get; set; }

        [Software]
        public int ComputedTractDelay { get; set; }

        public int Speed => UseMeasuredValues ? ComputedMaterialSpeed : MaterialSpeed;

        public int Delay => UseMeasuredValues ? ComputedTractDelay : TractDelay;


        public float[] GaussTransferData { get; private set; }

        public RectF SaftArea { get; private set; }

        public PointF SaftResolution { get; private set; }

        public static float[] ZoomRanges { get; }
        public static int[] PanRanges { get; }

        /// <summary>
        /// Width, Height and Depth are get-only but still serialized, so they record the image size
        /// and slice count in effect when the object is written.
        /// </summary>
        [DataMember]
        [JsonProperty("width")]
        public int Width => ImageWidth;

        [DataMember]
        [JsonProperty("height")]
        public int Height => ImageHeight;

        [DataMember]
        [JsonProperty("depth")]
        public int Depth => SliceCount;

        [DataMember]
        [JsonProperty("version")]
        public string Version => "1.1";

        public string HumanVersion => "1.1";

        private int _panIndex;
        private int _zoomFactor;
        private int _digitalGain;
        private int _materialSpeed;
        private int _frequency;
        private int _bandwidth;
        private ConfigMeasurementMode _measurementMode;

        public SaftConfig()
        {
            // The constructor calls the non-virtual InternalReset directly, so an override of
            // Reset never runs on a partly built object.
            InternalReset();
        }

        public virtual void Reset()
        {
            InternalReset();
        }


        public void UpdateSize()
        {
            // The visible width keeps the image aspect ratio at the zoomed height, and each pan
            // step shifts the area by a quarter of the zoom range. For example, zoom index 3
            // (1000) on a 512×256 image gives panLengthX = 2000. Pan 0 then gives SaftArea (-1000,
            // 0, 1000, 1000), pan 2 gives xMin = -500, and SaftResolution is (0.256, 0.256).
            var zoom = ZoomRanges[ZoomFactor];
            var panLengthX = (float)Math.Round(zoom / ImageHeight * ImageWidth);

            var xMin = (float)Math.Round(-panLengthX / 2f + (PanIndex * zoom / 4f));
            var yMin = 0;

            SaftArea = new RectF(xMin, yMin, xMin + panLengthX, yMin + zoom);
            SaftResolution = new PointF(ImageWidth / panLengthX, ImageHeight / zoom);
        }

        private void InternalReset()
        {
            ColorGain = 15;
            Threshold = 0f;
            Smoothing = ConfigFilter2D.Medium;

            UseSWCompensation = true;
            UseMeasuredValues = true;
            MaterialSpeed = 2600;
            TractDelay = 35;
            ComputedMaterialSpeed = MaterialSpeed;
            ComputedTractDelay = TractDelay;
            // The filter fields are assigned directly and the kernel is built once, so no kernel
            // is made from a half-updated pair.
            _frequency = 50;
            _bandwidth = 25;
            GaussTransferData = SaftMath.CalculateGaussTransferFunction(_bandwidth * VELOCITY_MIN, _frequency * VELOCITY_MIN);

            MeasurementMode = ConfigMeasurementMode.Array;
            RenderMode = ConfigRenderMode2D.Range;
            MatrixQuality = ConfigMatrixQualityMode.Normal;

            // ZoomFactor is set before PanIndex so that the pan is clamped against the new zoom's
            // bound.
            ZoomFactor = 3;
            PanIndex = 0;
            UpdateSize();
        }

        static SaftConfig()
        {
            // Ten zoom heights from 250 to 2500 in steps of 250, each paired by index with a pan
            // bound that shrinks to 0 for the two widest.
            ZoomRanges = new float[] { 250f, 500f, 750, 1000f, 1250, 1500, 1750, 2000, 2250, 2500 };
            PanRanges = new int[] { 4, 4, 3, 3, 2, 2, 1, 1, 0, 0 };
        }
    }


    public static class SaftMath
    {
        public static float[] CalculateGaussTransferFunction(int bandwidth, int frequency)
        {
            // Builds a 128-tap complex kernel, a Gaussian envelope times a complex exponential at
            // nyquistFreq cycles per sample, stored as interleaved real and imaginary pairs in 256
            // floats. The bandwidth is capped at the frequency, so f_rel never exceeds 1.
            if (bandwidth > frequency)
                bandwidth = frequency;

            var basicFreq = 1f;
            var nyquistFreq = frequency / 1E6f / basicFreq;
            var f_rel = ((float)bandwidth / (float)frequency);
            var antialias = -3f; // dB
            var A = (float)Math.Pow(10, (antialias / 20));
            // For the defaults (25000, 50000): nyquistFreq = 0.05, f_rel = 0.5, A ≈ 0.708, s ≈
            // 0.000226 and sigma2 ≈ 112, so the envelope has fallen to about 1/e at |n| ≈ 15.
            var s = -f_rel * f_rel * nyquistFreq * nyquistFreq / (8 * (float)Math.Log(A));
            var sigma2 = 1 / (float)(4 * Math.PI * Math.PI * s);
            // n runs from -63 to 64, so the peak at n = 0 falls at i = 63, where the stored pair
            // is (1, 0).
            var start = -SaftConfig.FILTER_LENGTH / 2 + 1;

            var realc = new float[SaftConfig.FILTER_LENGTH * 2];

            for (int i = 0; i < SaftConfig.FILTER_LENGTH; i++)
            {
                var n = start + i;
                var n2 = n * n;
                var exp = (float)Math.Exp(-(n2) / (2 * sigma2));
                var a = 2 * (float)Math.PI * nyquistFreq * n;

                realc[2 * i] = exp * (float)Math.Cos(a);
                realc[2 * i + 1] = exp * (float)Math.Sin(a);
            }

            return realc;
        }

        public static float[] CalculateMatrixSensorCoordinates()
        {
            // Returns an x,y pair per sensor in row-major order, spaced 25 apart and centred on
            // the grid: sensor 0 is at (-87.5, -37.5) and sensor 31 at (87.5, 37.5).
            var data = new float[SaftConfig.SENSOR_COUNT * 2];

            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    var v = y * 8 + x;
                    data[2 * v] = SaftConfig.SENSOR_STEP * x - 3.5f * SaftConfig.SENSOR_STEP;        // source origin is in center (x)!!!
                    data[2 * v + 1] = SaftConfig.SENSOR_STEP * y - 1.5f * SaftConfig.SENSOR_STEP;    // source origin is in center (y)!!!
                }
            }

            return data;
        }

        public static int[] CreateCrackBase()
        {
            // A 32×32 table indexed by tx*32 + rx, where an entry is 1 when the two sensors lie in
            // opposite column halves (columns 0–3 versus 4–7); sensors 3 and 4 give 1, while
            // sensors 0 and 1 give 0.
            var crackBase = new int[SaftConfig.SENSOR_COUNT * SaftConfig.SENSOR_COUNT];

            for (int y1 = 0; y1 < 4; y1++)
            {
                for (int x1 = 0; x1 < 8; x1++)
                {
                    var ind1 = y1 * 8 + x1;
                    for (int y2 = 0; y2 < 4; y2++)
                    {
                        for (int x2 = 0; x2 < 8; x2++)
                        {
                            var ind2 = y2 * 8 + x2;
                            crackBase[ind1 * 32 + ind2] = ((x1 > 3 && x2 < 4) || (x1 < 4 && x2 > 3)) ? 1 : 0;
                        }
                    }
                }
            }

            return crackBase;
        }


        public static void CreateMatrixBase(out int[] baseInd, out int[] baseNum)
        {
            // Each of the 32 offsets (x1, y1), numbered ind1 = x1*4 + y1, owns a 128-slot block of
            // baseInd with one slot per transmitter per direction. A slot holds the pair index
            // tx*32 + rx plus one, so 0 marks a receiver that fell off the grid or a pair already
            // recorded. baseNum counts the non-zero slots of each block, and hits is shared by all
            // offsets.
            var hits = new bool[SaftConfig.SENSOR_COUNT * SaftConfig.SENSOR_COUNT];
            baseInd = new int[SaftConfig.SENSOR_COUNT * SaftConfig.SENSOR_COUNT * 4]; // x4 => maximum vectors!
            baseNum = new int[SaftConfig.SENSOR_COUNT];

            for (int x1 = 0; x1 < 8; x1++)
            {
                for (int y1 = 0; y1 < 4; y1++)
                {
                    var ind1 = x1 * 4 + y1;
                    var baseBaseInd = 128 * ind1;       // 32 pixel offset * 4 vectors per pixel

                    for (int x2 = 0; x2 < 8; x2++)
                    {
                        for (int y2 = 0; y2 < 4; y2++)
                        {
                            // Diagonal offsets try all four sign combinations and pure row or
                            // column offsets try two, while offset (0, 0) stores nothing, which
                            // leaves baseNum[0] at 0.
                            if (x1 != 0 && y1 != 0)
                            {
                                CheckMatrixBase(hits, baseInd, baseBaseInd, x2, y2, x2 + x1, y2 + y1, 0);   // tx => (x2,y2) & rx => (x2+x1,y2+y1) | only for diagonals!
                                CheckMatrixBase(hits, baseInd, baseBaseInd, x2, y2, x2 + x1, y2 - y1, 1);   // tx => (x2,y2) & rx => (x2+x1,y2-y1) | only for diagonals!
                                CheckMatrixBase(hits, baseInd, baseBaseInd, x2, y2, x2 - x1, y2 + y1, 2);   // tx => (x2,y2) & rx => (x2-x1,y2+y1) | only for diagonals!
                                CheckMatrixBase(hits, baseInd, baseBaseInd, x2, y2, x2 - x1, y2 - y1, 3);   // tx => (x2,y2) & rx => (x2-x1,y2-y1) | only for diagonals!
                            }
                            else if (y1 != 0)
                            {
                                CheckMatrixBase(hits, baseInd, baseBaseInd, x2, y2, x2, y2 + y1, 0);        // tx => (x2,y2) & rx => (x2,y2+y1)
                                CheckMatrixBase(hits, baseInd, baseBaseInd, x2, y2, x2, y2 - y1, 1);        // tx => (x2,y2) & rx => (x2,y2-y1)
                            }
                            else if (x1 != 0)
                            {
                                CheckMatrixBase(hits, baseInd, baseBaseInd, x2, y2, x2 + x1, y2, 0);        // tx => (x2,y2) & rx => (x2+x1,y2)
                                CheckMatrixBase(hits, baseInd, baseBaseInd, x2, y2, x2 - x1, y2, 1);        // tx => (x2,y2) & rx => (x2-x1,y2)
                            }
                        }
                    }

                    var num = 0;
                    // For offset (1, 0), the 28 transmitters in columns 0–6 find a receiver at x +
                    // 1 and the 28 in columns 1–7 find one at x - 1, so baseNum[4] is 56.
                    for (int i = 0; i < 128; ++i)
                        if (baseInd[baseBaseInd + i] != 0)
                            ++num;
                    baseNum[ind1] = num;
                }
            }
        }

        private static void CheckMatrixBase(bool[] hits, int[] baseI, int baseOffset, int txX, int txY, int rxX, int rxY, int ind)
        {
            // The receiver must lie inside the 8×4 grid, and the first offset and direction to
            // reach a tx/rx pair claims it in hits; the slot position uses column-major txX*4 +
            // txY, while the pair index uses row-major y*8 + x.
            if ((0 <= rxX && rxX < 8) && (0 <= rxY && rxY < 4))
            {
                var txInd = txY * 8 + txX;
                var rxInd = rxY * 8 + rxX;
                var ind2 = txInd * 32 + rxInd;

                if (!hits[ind2])
                {
                    baseI[baseOffset + 4 * (txX * 4 + txY) + ind] = ind2 + 1;
                    hits[ind2] = true;
                }
            }
        }
    }


    public class FFTOptions
    {
        /// <summary>
        /// Size defaults to 2 and HalfSize is its integer half; Count is raised to at least 1, so 0
        /// or -3 becomes 1 and IsSingle is then true.
        /// </summary>
        public int Size { get; set; } = 2;
        public bool Inverse { get; set; }
        public int HalfSize => Size / 2;

        private int _count = 1;
        public int Count
        {
            get => _count;
            set => _count = Math.Max(value, 1);
        }

        public bool IsSingle => Count == 1;
    }
}
