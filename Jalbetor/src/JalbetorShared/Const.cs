/*
 * Extends the shared core constants with constants for this app. These cover the raw B-scan file
 * extension, decimal places per length unit, map timing and axis sizes, and a colour scale. A
 * clear colour is derived from the bottom of that scale.
 */
using System.Collections.Generic;
using Color = Android.Graphics.Color;

namespace JalbetorShared
{
    public class Const : CoreLibrary.Const
    {
        /// <summary>
        /// The extension is stored without a leading dot.
        /// </summary>
        public const string BSCAN_RAW_EXTENSION = "bin";

        /// <summary>
        /// Millimetre values get no decimal places and inch values get one.
        /// </summary>
        public const int DEFAULT_DECIMALS_MM = 0;
        public const int DEFAULT_DECIMALS_INCH = 1;

        public const int MAP_VIEW_DELAY = 1000;

        /// <summary>
        /// With a maximum of 100 and a step of 5, each axis has 20 steps.
        /// </summary>
        public const int MAP_MAX_AXIS_X = 100;
        public const int MAP_MAX_AXIS_Y = 100;
        public const int MAP_AXIS_STEP = 5;
        public const int MAP_VIS_AXIS = 19;

        /// <summary>
        /// Keys run from 0 to 100 in steps of 12.5, going from black through blue, cyan and green
        /// to yellow and red. Lookup only matches exact keys, so a level such as 30 finds no entry.
        /// </summary>
        public static readonly Dictionary<double, Color> COLOR_TABLE = new Dictionary<double, Color>()
        {
            {     0, Color.Argb(255,    0,   0,   0) },
            {  12.5, Color.Argb(255,    0,   0, 127) },
            {    25, Color.Argb(255,    0,   0, 255) },
            {  37.5, Color.Argb(255,    0, 127, 255) },
            {    50, Color.Argb(255,    0, 255, 255) },
            {  62.5, Color.Argb(255,    0, 255, 127) },
            {    75, Color.Argb(255,    0, 255,   0) },
            {  87.5, Color.Argb(255,  255, 255,   0) },
            {   100, Color.Argb(255,  255,   0,   0) }
        };

        /// <summary>
        /// Takes the key 0 entry, which is opaque black, and converts it to a System.Drawing colour
        /// through its packed ARGB integer. This works only because COLOR_TABLE is declared above
        /// it and is therefore set up first.
        /// </summary>
        public static readonly System.Drawing.Color CLEAR_COLOR = System.Drawing.Color.FromArgb(COLOR_TABLE[0].ToArgb());
    }
}
