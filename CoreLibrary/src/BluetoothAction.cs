/*
 * Bluetooth actions: None is -1 and Enable is 1.
 */
namespace CoreLibrary {
    public enum BluetoothAction {
        None = -1,
        Enable = 1
    }
}
