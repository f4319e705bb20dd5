/*
 * Holds the text keys of the control commands, grouped by the setting or reading they name: keys
 * prefixed SET change a setting and keys prefixed GET ask for a state, error, count, value or
 * temperature. A second class holds the button key and the integer codes that go with it. Every
 * member is a public static field rather than a const, so any code can reassign it and every later
 * reader sees the new text.
 */
namespace CommunicationShared.Constants
{
    /// <summary>
    /// Команды управления
    /// </summary>
    public static class CommandCommands
    {
        /// <summary>
        /// Main and measuring state are set through two separate keys.
        /// </summary>
        public static string SET_MAIN_STATE = "MAIN STATE";
        public static string SET_MEASURING_STATE = "MEASURING STATE";

        public static string SET_LED_MASK = "LED MASK";
        public static string SET_LASER = "LASER";

        public static string SET_ZONDER_FREQUENCY = "ZONDER FREQUENCY";
        public static string SET_ZONDER_PERIODS = "ZONDER PERIODS";

        public static string SET_AMP0 = "AMP0";
        public static string SET_AMP20 = "AMP20";
        public static string SET_GAIN = "GAIN";
        /// <summary>
        /// The key text is kept exactly as written, spaces included, so it cannot be built by
        /// stripping the SET_ prefix from the field name.
        /// </summary>
        public static string SET_TGC = "TGC X 100";
        public static string SET_TGC_DELAY = "TGC DELAY";
        public static string SET_AVERAGING = "AVERAGING";

        /// <summary>
        /// The field names use a lowercase x while the key texts use an uppercase X.
        /// </summary>
        public static string SET_TRANSMITTER_8x4_SINGLE = "TRANSMITTER 8X4 SINGLE";
        public static string SET_TRANSMITTER_8x4_QUADRO = "TRANSMITTER 8X4 QUADRO";
        public static string SET_TRANSMITTER_8x4_PAIR = "TRANSMITTER 8X4 PAIR";

        public static string SET_TRANSMITTER_16x4_SINGLE = "TRANSMITTER 16X4 SINGLE";
        public static string SET_TRANSMITTER_16x4_QUADRO = "TRANSMITTER 16X4 QUADRO";
        public static string SET_TRANSMITTER_16x4_PAIR = "TRANSMITTER 16X4 PAIR";

        public static string SET_VECTOR_LENGTH = "VECTOR LENGTH";

        public static string SET_CHIRP_VALUES = "CHIRP VALUES";
        /// <summary>
        /// This field is named Set_ rather than SET_, and C# names are case-sensitive, so callers
        /// must use this exact spelling.
        /// </summary>
        public static string Set_CHIRP_CLEAR = "CHIRP CLEAR";

        public static string SET_RECEIVING_AUTO = "RECEIVING AUTO";
        public static string SET_RECEIVING_MANUAL_ON = "RECEIVING MANUAL ON";
        public static string SET_RECEIVING_MANUAL_OFF = "RECEIVING MANUAL OFF";

        /// <summary>
        /// High and auxiliary voltage each have separate enable and disable keys instead of one key
        /// carrying an on or off value.
        /// </summary>
        public static string SET_ENABLE_HV = "ENABLE HV";
        public static string SET_DISABLE_HV = "DISABLE HV";
        public static string SET_ENABLE_AV = "ENABLE AV";
        public static string SET_DISABLE_AV = "DISABLE AV";

        /// <summary>
        /// From here on, the GET keys only read device values and change no setting.
        /// </summary>
        public static string GET_HV_STATE = "HV STATE";
        public static string GET_AV_STATE = "AV STATE";
        public static string GET_HV_ERROR = "HV ERROR";
        public static string GET_AV_ERROR = "AV ERROR";
        public static string GET_HV_TIMES = "HV TIMES";
        public static string GET_AV_TIMES = "AV TIMES";

        public static string GET_INA_STATE = "INA STATE";
        public static string GET_INA_VALUES = "INA VALUES";

        public static string GET_CALIBR_ERROR = "CALIBR ERROR";
        public static string GET_CALIBR_COUNT = "CALIBR COUNT";
        public static string GET_CALIBR_VALUES = "CALIBR VALUES";

        public static string GET_FPGA_TEMPERATURE = "FPGA TEMPERATURE";
        public static string GET_BOARD_TEMPERATURE = "BOARD TEMPERATURE";
    }

    /// <summary>
    /// Pairs the BUTTON key with integer codes that tell one kind of press from another.
    /// </summary>
    public static class MainButtonCommands
    {
        public static string BUTTON = "BUTTON";

        /// <summary>
        /// The codes run from 1 to 5 without gaps, and 0 is not one of them.
        /// </summary>
        public static int MAIN_BUTTON_SHORT_PRESS = 1;

        /// <summary>
        /// Codes 2, 3 and 4 are named as the start, continuation and end of one long press.
        /// </summary>
        public static int MAIN_BUTTON_LONG_PRESS_START = 2;
        public static int MAIN_BUTTON_LONG_PRESS_CONTINUE = 3;
        public static int MAIN_BUTTON_LONG_PRESS_FINISH = 4;

        public static int MAIN_BUTTON_TEST_PRESS = 5;
    }
}
