/*
 * Permission request codes numbered from 0: All, Storage, BluetoothDevice.
 */
namespace CoreLibrary {
    public enum PermissionRequest {
        All = 0,
        Storage,
        BluetoothDevice
    }
}
