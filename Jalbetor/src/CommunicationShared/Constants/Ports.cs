/*
 * Network port numbers and the text mnemonics sent on them. The identity engine opens
 * IDENTITY_PORT and sends the IdentityCommands strings through it.
 */
namespace CommunicationShared.Constants
{
    /// <summary>
    /// In the code here, only IDENTITY_PORT is opened, by JalbetorNeoIdentityEngine.Connect.
    /// </summary>
    public static class Ports
    {
        public static ushort COMMAND_PORT = 2757;
        public static ushort DATA_PORT = 2758;
        public static ushort BUTTON_PORT = 2759;
        public static ushort BATTERY_PORT = 2760;
        public static ushort IDENTITY_PORT = 2755;
    }

    /// <summary>
    /// SET_BLINK goes out as a write command. The other three go out as read commands, and the
    /// device's answer comes back in the command's Value.
    /// </summary>
    public static class IdentityCommands
    {
        public static string SET_BLINK = "BLINK";
        public static string GET_SERIAL = "SERIAL";
        public static string GET_MAC = "MAC";
        public static string GET_VERSION = "VERSION";
    }

    /// <summary>
    /// Several of these mnemonics contain spaces; each constant is one whole string.
    /// </summary>
    public static class BatteryCommands
    {

        public static string GET_STATUS = "STATUS";
        public static string GET_SAFETY = "SAFETY";
        public static string GET_LEVEL = "LEVEL";
        public static string GET_AVERAGE_CURRENT = "AVERAGE CURRENT";
        public static string GET_REMAINING_CAPACITY = "REMAINING CAPACITY";
        public static string GET_REMAINING_CHARGING_TIME = "REMAINING CHARGING TIME";
        public static string GET_CHARGE_CAPACITY = "CHARGE CAPACITY";
        public static string GET_DESIGN_CAPACITY = "DESIGN CAPACITY";
        public static string GET_TEMPERATURE = "TEMPERATURE";
    }

}
