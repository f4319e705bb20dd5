/*
 * Bluetooth states: Off is 10, then TurningOn 11, On 12, TurningOff 13.
 */
namespace CoreLibrary {
    public enum BluetoothState {
        None = -1,
        Off = 10,
        TurningOn,
        On,
        TurningOff
    }
}
