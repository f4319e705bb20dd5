/*
 * Holds fixed defaults shared across the library, mostly decimal counts for showing measurements,
 * plus one default Material instance.
 */
using Android.Net;


namespace CoreLibrary
{
    public class Const
    {
        public const string DEVELOPER_PIN = "1234";
        public const string DEFAULT_LANGUAGE = "en";
        public const int DEFAULT_VIBRATE_TIME = 10;
        public const int DEFAULT_DECIMALS_MM = 1;
        public const int DEFAULT_DECIMALS_INCH = 2;
        public const int DEFAULT_DECIMALS_VELOCITY_METRIC = 0;
        public const int DEFAULT_DECIMALS_VELOCITY_AMERICAN = 4;
        public const int DEFAULT_DECIMALS_THICKNESS = 2;

        /// <summary>
        /// Unlike the constants, this is a static instance with public fields, so every reader
        /// shares one object and changing a field changes the default everywhere.
        /// </summary>
        public static Material DefaultMaterial = new Material() {Id = "1", Title = "Steel", Value = 5920};
    }
}
