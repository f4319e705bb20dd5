/*
 * Holds one battery reading as plain integer fields: a single shared Status, plus each quantity
 * once for the left side and once for the right. The engine receives it from a brick's
 * GetBatteryInfo and passes it to battery listeners.
 */
using System.Diagnostics.CodeAnalysis;

namespace CommunicationShared
{
    public class BatteryInfo
    {
        public int Status;

        public int ConditionLeft;
        public int ConditionRight;

        public int SafetyLeft;
        public int SafetyRight;

        public int LevelLeft;
        public int LevelRight;

        public int CurrentLeft;
        public int CurrentRight;

        public int RemainingCapacityLeft;
        public int RemainingCapacityRight;

        public int ChargingTimeLeft;
        public int ChargingTimeRight;

        public int ChargeCapacityLeft;
        public int ChargeCapacityRight;

        public int DesignCapacityLeft;
        public int DesignCapacityRight;

        public int TemperatureLeft;
        public int TemperatureRight;        
    }
}
