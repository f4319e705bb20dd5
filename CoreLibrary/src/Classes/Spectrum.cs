/*
 * Builds a strip of Width opaque colours by linear interpolation, either evenly between a list of
 * colours or at percentage stops from a table, and maps between values and colours. Forward
 * lookups take a clamped fraction from 0 to 1 or a clamped pixel index. Reverse lookup finds the
 * nearest colour and returns its index divided by Width. Pixels is set only by the factory methods
 * here, and lookups need it to be set.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using CoreLibrary.Utils;

namespace CoreLibrary.Classes {
    public class Spectrum {
        public Spectrum(int width) {
            Width = width;
        }

        public int         Width  { get; protected set; }
        public Color[]     Pixels { get; protected set; }
        public byte[]      RawPixels {
            get {
                if (Pixels == null) {
                    return null;
                }
                // Returns a new array each time, with four bytes per pixel in R, G, B, A order.
                var raw = new byte[4 * Pixels.Length];
                for (var i = 0; i < Pixels.Length; i++) {
                    raw[4 * i + 0] = Pixels[i].R;
                    raw[4 * i + 1] = Pixels[i].G;
                    raw[4 * i + 2] = Pixels[i].B;
                    raw[4 * i + 3] = Pixels[i].A;
                }
                return raw;
            }
        }

        public Color  GetColor(double value) => GetColorFromSpectrum(value, this);
        public Color  GetColor(int    value) => GetColorFromSpectrum(value, this);
        public double GetValue(Color  color) => GetValueFromSpectrum(color,  this);
        /// <summary>
        /// Bits 24 to 31 become alpha, then red, green and blue down to bits 0 to 7.
        /// </summary>
        public double GetValue(int    rgba) => GetValueFromSpectrum(
            Color.Argb((byte)((rgba >> 24) & 0xFF), (byte)((rgba >> 16) & 0xFF),
                       (byte)((rgba >> 8)  & 0xFF), (byte)((rgba >> 0)  & 0xFF)), this);

        public static Spectrum MakeColorSpectrum(int width, Color[] colors) {
            var spectrum = new Spectrum(width);
            var imax = colors.Length - 1;
            var pixels = new Color[spectrum.Width];
            for (var i = 0; i < spectrum.Width; i++) {
                // Needs at least two colours. With width 100 and three colours (imax 2), pixel 75
                // maps to 1.5, so x is 1, dx is 0.5, and the pixel is halfway between colors[1]
                // and colors[2]. Because i stays below Width, x + 1 never passes imax.
                var x = (int)((double)(imax * i) / spectrum.Width);
                var dx = ((double)(imax * i) / spectrum.Width) - x;
                pixels[i] = Color.Argb(
                    255, (byte)(colors[x].R * (1.0 - dx) + colors[x + 1].R * dx),
                    (byte)(colors[x].G * (1.0 - dx) + colors[x + 1].G * dx),
                    (byte)(colors[x].B * (1.0 - dx) + colors[x + 1].B * dx));
            }
            spectrum.Pixels = pixels;
            return spectrum;
        }
        /// <summary>
        /// Keys are percentages of the width, read in enumeration order, which must be ascending.
        /// With width 100 and stops at 0, 50 and 100, pixels 0 to 50 blend the first colour into
        /// the second. Pixel 50 then advances x, and pixels 51 to 99 blend into the third colour.
        /// Pixels before the first stop clamp to the first colour.
        /// </summary>
        public static Spectrum MakeColorSpectrum(int width, Dictionary<double, Color> table) {
            var spectrum = new Spectrum(width);
            var keys = table.Keys.ToList();
            var colors = table.Values.ToList();
            var x = 0;
            var pixels = new Color[spectrum.Width];
            for (var i = 0; i < spectrum.Width; i++) {
                int x1 = (int)(keys[x] / 100.0 * spectrum.Width);
                int x2;
                if (x + 1 < keys.Count) {
                    x2 = (int)(keys[x + 1] / 100.0 * spectrum.Width);
                    // If two stops fall on the same pixel, the weight is 1, which takes the next
                    // colour.
                    var w = x2 > x1 ? MathHelper.Clamp((double)(i - x1) / (x2 - x1), 0.0, 1.0) : 1.0;
                    pixels[i] = Color.Argb(
                        255, (byte)(colors[x].R * (1.0 - w) + colors[x + 1].R * w),
                        (byte)(colors[x].G * (1.0 - w) + colors[x + 1].G * w),
                        (byte)(colors[x].B * (1.0 - w) + colors[x + 1].B * w));
                } else {
                    // Past the last stop, the last colour is used unblended.
                    x2 = spectrum.Width;
                    pixels[i] = Color.Argb(255, colors[x].R, colors[x].G,  colors[x].B);
                }
                if (i >= x2) {
                    x++;
                }
            }
            spectrum.Pixels = pixels;
            return spectrum;
        }
        public static Color  GetColorFromSpectrum(double value, Spectrum spectrum) {
            value = MathHelper.Clamp(value, 0.0, 1.0);
            // Rounds to the nearest pixel, so with width 256, 0.5 gives round(127.5), which is
            // 128.
            var i = (int)System.Math.Round(value * (spectrum.Width - 1));
            return spectrum.Pixels[i];
        }
        public static Color  GetColorFromSpectrum(int value,    Spectrum spectrum) {
            var i = MathHelper.Clamp(value, 0, spectrum.Width - 1);
            return spectrum.Pixels[i];
        }
        /// <summary>
        /// Distance is the summed absolute ARGB difference. An exact match stops the search, and on
        /// ties the earliest pixel is kept. Dividing by Width rather than Width - 1 means pixel 255
        /// of 256 returns about 0.996, not 1.
        /// </summary>
        public static double GetValueFromSpectrum(Color color,  Spectrum spectrum) {
            var x = 0;
            var dx = int.MaxValue;
            for (var i = 0; i < spectrum.Width; i++) {
                var c = spectrum.Pixels[i];
                // Distance is the sum of the per-channel differences, each channel weighted equally.
                var d = System.Math.Abs(c.A - color.A) + System.Math.Abs(c.R - color.R) +
                        System.Math.Abs(c.G - color.G) + System.Math.Abs(c.B - color.B);
                if (d == 0) {
                    x = i;
                    break;
                }
                if (d < dx) {
                    dx = d;
                    x  = i;
                }
            }
            return (double)x / spectrum.Width;
        }
    }
}
