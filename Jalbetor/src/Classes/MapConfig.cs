/*
 * Holds map-building settings on top of the inherited B-scan settings: scan step, origin, grid
 * size, scan direction and grid type, with the numeric ones clamped on set. Texture dimensions are
 * derived from the grid type and, for some grid types, from AppSettings.HasAtLeast8Gb. Both the
 * constructor and Reset() run InternalReset(), so a new object and a reset one share the same map
 * defaults. Copy() pulls the inherited data members from another BscanConfig and then recomputes
 * the size. Step and origin go through a JSON converter that also accepts fractional numbers.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Compute;
using Jalbetor.Utils;
using MathHelper = CoreLibrary.Utils.MathHelper;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Jalbetor.Classes
{
    /// <summary>
    /// Параметры режима построения карт или режими слепов для ВПМ
    /// </summary>
    [DataContract]
    public class MapConfig : BscanConfig
    {
        /// <summary>
        /// The setters enforce these ranges, so out-of-range input, including JSON, is clamped
        /// rather than rejected: a step of 1 becomes 5, and an origin of 800 becomes 500.
        /// </summary>
        public const int STEP_MIN = 5;
        public const int STEP_MAX = 500;
        public const int ORIGIN_MIN = -500;
        public const int ORIGIN_MAX = 500;
        public const int DEFAULT_STEP = 100;
        private int _originX;
        private int _originY;
        private int _stepX;
        private int _stepY;
        private int _sizeX;
        private int _sizeY;

        public MapConfig()
        {
            InternalReset();
        }

        /// <summary>
        /// Ширина текстуры
        /// </summary>
        public int TextureWidth
        {
            // Horizontal grids use the inherited vector length, Multi grids use 3072 or 2048
            // depending on AppSettings.HasAtLeast8Gb, and all other types use the SAFT image
            // width.
            get
            {
                switch (GridType)
                {
                    case ConfigMapGrid.Horizontal:
                        return VECTOR_LENGTH;
                    case ConfigMapGrid.Multi:
                        return (AppSettings.HasAtLeast8Gb ? 3072 : 2048);
                    default:
                        return SaftConfig.ImageWidth;
                }
            }
        }

        /// <summary>
        /// Высота текстуры
        /// </summary>
        public int TextureHeight => SaftConfig.ImageHeight;

        /// <summary>
        /// Vertical and Multi grids scale with AppSettings.HasAtLeast8Gb; every other grid type
        /// uses 41.
        /// </summary>
        public int TextureDepth
        {
            get
            {
                switch (GridType)
                {
                    case ConfigMapGrid.Vertical:
                        return (AppSettings.HasAtLeast8Gb ? 1024 : 512);
                    case ConfigMapGrid.Multi:
                        return (AppSettings.HasAtLeast8Gb ? 320 : 200);
                    default:
                        return 41;
                }
            }
        }

        // Software variables_________________________________________________________________________

        [Software]
        public int SizeX
        {
            get => _sizeX;
            // These values are clamped to 0–99. SizeX and SizeY carry no DataMember, so under the
            // class's DataContract they are left out of serialized data.
            set => _sizeX = MathHelper.Clamp(value, 0, 99);
        }

        [Software]
        public int SizeY
        {
            get => _sizeY;
            set => _sizeY = MathHelper.Clamp(value, 0, 99);
        }

        /// <summary>
        /// Шаг по X, 0.05...5 мм
        /// </summary>
        [DataMember, JsonProperty("step_x")]
        [JsonConverter(typeof(CustomIntConverter))]
        [Software(Blocked = true)]
        public int StepX
        {
            get => _stepX;
            // The converter first rounds fractional JSON, then the setter clamps to
            // STEP_MIN..STEP_MAX, so 12.6 is stored as 13.
            set => _stepX = MathHelper.Clamp(value, STEP_MIN, STEP_MAX);
        }

        /// <summary>
        /// Шаг по Y, 0.05...5 мм
        /// </summary>
        [DataMember, JsonProperty("step_y")]
        [JsonConverter(typeof(CustomIntConverter))]
        [Software(Blocked = true)]
        public int StepY
        {
            get => _stepY;
            set => _stepY = MathHelper.Clamp(value, STEP_MIN, STEP_MAX);
        }

        /// <summary>
        /// Координата X начала сканирования
        /// </summary>
        [DataMember, JsonProperty("origin_x")]
        [JsonConverter(typeof(CustomIntConverter))]
        [Software(Blocked = true)]
        public int OriginX
        {
            get => _originX;
            set => _originX = MathHelper.Clamp(value, ORIGIN_MIN, ORIGIN_MAX);
        }
        
        /// <summary>
        /// Координата Y начала сканирования
        /// </summary>
        [DataMember, JsonProperty("origin_y")]
        [JsonConverter(typeof(CustomIntConverter))]
        [Software(Blocked = true)]
        public int OriginY
        {
            get => _originY;
            set => _originY = MathHelper.Clamp(value, ORIGIN_MIN, ORIGIN_MAX);
        }

        /// <summary>
        /// Шаг по X в пикселях
        /// </summary>
        public float StepXPixels => StepX * SaftResolution.X;

        /// <summary>
        /// Шаг по Y в пикселях
        /// </summary>
        public float StepYPixels => MatrixDeepCalculation ? (StepY / MatrixReconstructStep) : 1f;

        /// <summary>
        /// Направление сканирования
        /// </summary>
        [Software]
        public ConfigMapDirection ShotDirection { get; set; }

        /// <summary>
        /// Тип режима строб-силуэта
        /// </summary>
        [Software]
        public ConfigMapGrid GridType { get; set; }

        // METHODS ____________________________________________________________________________________

        public override void Reset()
        {
            // InternalReset runs after base.Reset, so the map defaults are the values that remain.
            base.Reset();
            InternalReset();
        }

        private void InternalReset()
        {
            StepX = DEFAULT_STEP;
            StepY = DEFAULT_STEP;
            // The chained assignment stores 0 through both setters, and 0 lies inside their range.
            SizeX = SizeY = 0;
            OriginX = OriginY = 0;
            ShotDirection = ConfigMapDirection.Right;
            GridType = ConfigMapGrid.Single;
        }

        /// <summary>
        /// Выполнить глубокое копирование DataMember
        /// </summary>
        /// <param name="config"></param>
        public void Copy(BscanConfig config)
        {
            // Only public properties visible on BscanConfig that are marked DataMember are copied.
            // MapConfig's own step and origin therefore keep their current values.
            var props = typeof(BscanConfig).GetProperties().Where(prop => prop.IsDefined(typeof(DataMemberAttribute), false));
            foreach (var p in props)
                p.SetValue(this, p.GetValue(config));
            // Size-dependent state is recomputed only after all the copied values are in place.
            UpdateSize();
        }

        protected override void GetConvertParamsY(out double resolution, out double offset)
        {
            // With deep matrix calculation, the resolution is (SliceCount - 1) / 100, so 101
            // slices give 1.0. Otherwise it is 1 / StepY, so a step of 100 gives 0.01. StepY is
            // never below 5, which rules out division by zero.
            resolution = MatrixDeepCalculation ? (SliceCount - 1) / 100f : 1f / StepY;
            offset = 0;
        }

        /// <summary>
        /// Специальный конвертер для целочисленных значений
        /// </summary>
        private class CustomIntConverter : JsonConverter
        {
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A float token is rounded with Math.Round's default round-half-to-even, so 2.5
                // gives 2; an integer token is taken as is.
                JValue jValue = serializer.Deserialize<JValue>(reader);
                if (jValue != null)
                {
                    if (jValue.Type == JTokenType.Float)
                        return (int)System.Math.Round(jValue.Value<double>());
                    if (jValue.Type == JTokenType.Integer)
                        return jValue.Value<int>();
                }

                // Nulls, strings and any other token type end here, so the whole deserialization
                // fails with FormatException.
                throw new FormatException();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Writing is left unchanged to the serializer, so the value goes out as a plain
                // integer.
                serializer.Serialize(writer, value);
            }

            public override bool CanConvert(Type objectType)
            {
                return typeof(int) == objectType;
            }
        }
    }
}
