/*
 * Holds one diagnostic snapshot as public fields: on/off flags, measured values kept as strings,
 * and six calibration bound arrays. There is no behaviour here, and whatever reads the device sets
 * the fields directly.
 */
namespace CommunicationShared
{
    public class DiagnosticInfo
    {
        public bool AVState;
        public bool HVState;

        public string AVPlusStartTime_ms;
        public string AVMinusStartTime_ms;
        public string HVPlusStartTime_ms;
        public string HVMinusStartTime_ms;

        public bool INACommonState;
        public bool INA1State;
        public bool INA2State;
        public string INA1Voltage_mV;
        public string INA1Current_mA;
        public string INA2Voltage_mV;
        public string INA2Current_mA;
        public string FPGATemperature_cg;
        public string BoardTemperature_cg;

        public bool CalibrationState;
        public string CalibrationCount;
        /// <summary>
        /// Each calibration array is allocated with 32 slots when the object is created, so a new
        /// instance holds 32 null strings rather than a null array.
        /// </summary>
        public string[] CalibrationMin_31 = new string[32];
        public string[] CalibrationMax_31 = new string[32];
        public string[] CalibrationMin_13 = new string[32];
        public string[] CalibrationMax_13 = new string[32];
        public string[] CalibrationMin_m5 = new string[32];
        public string[] CalibrationMax_m5 = new string[32];
    }
}
