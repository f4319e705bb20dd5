namespace Jalbetor.Ogl.Compute
{
    /// <summary>
    /// Array pipeline sizes under the names its stages read.
    /// </summary>
    public static class GlobalData
    {
        /// <summary>
        /// Vectors of one array shot: one per sensor pair.
        /// </summary>
        public const int SLOT_COUNT = SaftConfig.ARRAY_VECTOR_COUNT;

        /// <summary>
        /// Lateral offset of the image origin from the array centre, mm.
        /// </summary>
        public const float START_DELAY_MM = 0f;
    }

    /// <summary>
    /// Array geometry and output scale under the names the array SAFT stage reads.
    /// </summary>
    public static class Defs
    {
        /// <summary>
        /// Sensors of the line array (the matrix columns, fired as one per column).
        /// </summary>
        public const int SENSOR_COUNT = SaftConfig.SENSOR_COUNT_X;

        public const float ELEMENT_STEP = SaftConfig.SENSOR_STEP;

        public const int AMPLITUDE = SaftConfig.OUTPUT_DATA_LEVEL;
    }
}
