namespace CommunicationShared.Constants
{
    /// <summary>
    /// Measurement mode states.
    /// </summary>
    public static class DeviceMeasurementStates
    {
        /// <summary>No measurement mode is active.</summary>
        public const int IDLE = 0;

        /// <summary>Ascan single mode is active.</summary>
        public const int ASCAN_SINGLE = 1;

        /// <summary>Ascan quadro mode is active.</summary>
        public const int ASCAN_QUADRO = 2;

        /// <summary>Ascan pair mode is active.</summary>
        public const int ASCAN_PAIR = 3;

        /// <summary>Array cscan mode is active.</summary>
        public const int ARRAY = 5;

        /// <summary>Array cscan mode with data processing is active.</summary>
        public const int ARRAY_PROCESSED = 6;

        /// <summary>3D scanning mode is active.</summary>
        public const int MATRIX = 7;

        /// <summary>3D scanning mode with data processing is active.</summary>
        public const int MATRIX_PROCESSED = 8;

        /// <summary>
        /// Active self-check state.
        /// </summary>
        public const int SELFCHECK_ACTIVE = 9;

        /// <summary>
        /// Passive self-check state.
        /// </summary>
        public const int SELFCHECK_PASSIVE = 10;

        /// <summary>
        /// Active LED state.
        /// </summary>
        public const int LEDS_ACTIVE = 11;

        /// <summary>
        /// Passive LED state.
        /// </summary>
        public const int LEDS_PASSIVE = 12;

        /// <summary>
        /// State used while the flatwave motor runs.
        /// </summary>
        public const int FLATWAVE = 13;

        /// <summary>
        /// State used while the chirp module runs.
        /// </summary>
        public const int CHIRP = 14;
    }
}
