/*
 * Maps a sensor number to its position on a master unit and, for the 16x4 layout, on a slave unit.
 * The unit a sensor does not belong to gets -1.
 */
namespace CommunicationShared
{
    public static class SensorCalculator8x4
    {
        /// <summary>
        /// Accepts single sensors 0..31; anything else gives -1.
        /// </summary>
        public static void GetSingleSensor(int sensor, out int sensorMaster)
        {
            if (sensor >= 0 && sensor < 32)
            {
                sensorMaster = sensor;
            }
            else
            {
                sensorMaster = -1;
            }
        }
        /// <summary>
        /// Accepts quadro groups 0..7; anything else gives -1.
        /// </summary>
        public static void GetQuadroSensor(int sensor, out int sensorMaster)
        {
            if (sensor >= 0 && sensor < 8)
            {
                sensorMaster = sensor;
            }
            else
            {
                sensorMaster = -1;
            }
        }
    }
    public static class SensorCalculator16x4
    {
        /// <summary>
        /// Sensors come in half-sectors of 16: the first 8 of each go to the master and the next 8
        /// to the slave, packed 8 per half-sector. Example: sensor 27 is half-sector 1, position
        /// 11, so it maps to slave 1*8+3 = 11 and master -1.
        /// </summary>
        public static void GetSingleSensor(int sensor, out int sensorMaster, out int sensorSlave)
        {
            int sensorHalfSector = sensor / 16;
            int sensorInsideHalfSector = sensor % 16;

            if (sensorInsideHalfSector < 8)
            {
                sensorMaster = sensorHalfSector * 8 + sensorInsideHalfSector;
                sensorSlave = -1;
            }
            else
            {
                sensorMaster = -1;
                sensorSlave = sensorHalfSector * 8 + (sensorInsideHalfSector - 8);
            }
        }
        /// <summary>
        /// Quadro numbers 0..7 belong to the master, and 8..15 to the slave shifted down by 8. At
        /// most one output is non-negative.
        /// </summary>
        public static void GetQuadroSensor(int sensor, out int sensorMaster, out int sensorSlave)
        {
            if (sensor >= 0 && sensor < 8)
            {
                sensorMaster = sensor;
            }
            else
            {
                sensorMaster = -1;
            }
            if (sensor >= 8 && sensor < 16)
            {
                sensorSlave = sensor - 8;
            }
            else
            {
                sensorSlave = -1;
            }
        }
    }
}
