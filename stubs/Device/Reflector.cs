// Stand-in for the measured medium: one simulated point reflector in a material of set velocity.
using System;

namespace Device
{
    /// <summary>
    /// A point reflector at (<see cref="X"/>, <see cref="Y"/>, <see cref="Depth"/>) mm below the centre of the
    /// 8x4 array, in a material of <see cref="Velocity"/> m/s. A transmitter→receiver vector holds a surface
    /// (direct) wave and the echo of the point, each a Hann-windowed cosine burst of the operating frequency
    /// centred on its arrival time. Speed vectors (the array's velocity measurement) hold the surface wave alone,
    /// at full amplitude. Geometry is the app's: grid index y * columns + x, pitch 25 mm, centred
    /// (SaftMath.CalculateMatrixSensorCoordinates); the array mode's quadro columns lie on the centre line.
    /// Sampling is 1 MHz (SaftConfig.ADC_FREQUENCY), so sample k is k µs and arrival = path mm * 1000 / velocity + delay.
    /// </summary>
    public static class Reflector
    {
        /// <summary>Element pitch, mm (SaftConfig.SENSOR_STEP).</summary>
        public const float SensorStep = 25f;
        /// <summary>Peak echo amplitude; the data level is ±2047 (SaftConfig.INPUT_DATA_LEVEL).</summary>
        public const float Amplitude = 1500f;

        /// <summary>Depth of the point, mm.</summary>
        public static float Depth { get; set; } = 400f;
        /// <summary>Offset of the point along the array's rows (x) from its centre, mm.</summary>
        public static float X { get; set; }
        /// <summary>Offset of the point across the rows (y) from the array's centre, mm.</summary>
        public static float Y { get; set; }
        /// <summary>Material velocity, m/s (the app's default is 2600).</summary>
        public static float Velocity { get; set; } = 2600f;
        /// <summary>Tract delay added to every arrival, samples (the app's default is 35).</summary>
        public static float Delay { get; set; } = 35f;
        /// <summary>Amplitude of the surface wave relative to the echo.</summary>
        public static float SurfaceWave { get; set; } = 0.25f;

        /// <summary>
        /// Position (x, y) in mm of an element of the grid (index y * columns + x, 4 rows): 8 columns for one 8x4
        /// unit, 16 for a 16x4 pair (master columns 0..7, slave 8..15).
        /// </summary>
        public static (float X, float Y) Element(int element, int columns = 8)
        {
            return (Column(element % columns, columns).X, SensorStep * (element / columns) - 1.5f * SensorStep);
        }

        /// <summary>Position (x, 0) in mm of a quadro column (its four elements fire as one, array mode).</summary>
        public static (float X, float Y) Column(int column, int columns = 8)
        {
            return (SensorStep * column - (columns - 1) / 2f * SensorStep, 0f);
        }

        /// <summary>
        /// Sample <paramref name="sample"/> (µs after the shot) received at <paramref name="rx"/> when
        /// <paramref name="tx"/> fires a burst of <paramref name="periods"/> periods at <paramref name="frequency"/> kHz:
        /// the echo plus the weaker surface wave, or with <paramref name="speed"/> the surface wave alone.
        /// </summary>
        public static short Sample((float X, float Y) tx, (float X, float Y) rx, int sample, int frequency, float periods,
            bool speed = false)
        {
            return Value(Arrivals(tx, rx, speed), sample, frequency, periods);
        }

        /// <summary>
        /// Writes <paramref name="length"/> samples of the tx→rx vector into <paramref name="target"/>, from
        /// <paramref name="offset"/> on, <paramref name="stride"/> apart.
        /// </summary>
        public static void Fill(short[] target, int offset, int stride, (float X, float Y) tx, (float X, float Y) rx,
            int length, int frequency, float periods, bool speed = false)
        {
            var arrivals = Arrivals(tx, rx, speed);
            for (int k = 0; k < length; k++)
                target[offset + k * stride] = Value(arrivals, k, frequency, periods);
        }

        // Arrival (samples) of the surface wave (NaN for tx = rx) and of the echo (NaN for speed vectors).
        private static (float Surface, float Echo) Arrivals((float X, float Y) tx, (float X, float Y) rx, bool speed)
        {
            var surface = Distance(tx.X, tx.Y, 0, rx.X, rx.Y, 0);
            var echo = Distance(tx.X, tx.Y, 0, X, Y, Depth) + Distance(X, Y, Depth, rx.X, rx.Y, 0);
            return (surface > 0 ? Arrival(surface) : float.NaN, speed ? float.NaN : Arrival(echo));
        }

        private static short Value((float Surface, float Echo) arrivals, int sample, int frequency, float periods)
        {
            var surface = float.IsNaN(arrivals.Surface) ? 0f : Burst(sample - arrivals.Surface, frequency, periods);
            var value = float.IsNaN(arrivals.Echo) ? surface : SurfaceWave * surface + Burst(sample - arrivals.Echo, frequency, periods);
            return (short)Math.Round(Amplitude * value);
        }

        private static float Arrival(float pathMm) => pathMm * 1000f / Velocity + Delay;

        private static float Distance(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            return (float)Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2) + (z1 - z2) * (z1 - z2));
        }

        // Hann-windowed cosine of the given periods, centred on t = 0 (µs), so its envelope peaks at the arrival.
        private static float Burst(float t, int frequency, float periods)
        {
            var f = Math.Max(frequency, 1) / 1000f;           // kHz -> cycles per µs
            var half = Math.Max(periods, 0.5f) / f / 2f;
            if (t <= -half || t >= half)
                return 0f;
            return (float)(Math.Cos(2 * Math.PI * f * t) * 0.5 * (1 + Math.Cos(Math.PI * t / half)));
        }
    }
}
