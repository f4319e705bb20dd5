/*
 * NFC actions: None is -1 and DeviceFound is 1.
 */
namespace CoreLibrary {
    public enum NFCAction {
        None = -1,
        DeviceFound = 1
    }
}
