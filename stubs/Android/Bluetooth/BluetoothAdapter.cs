// Stand-in for Android.Bluetooth.BluetoothAdapter: an adapter is present and on; it finds nothing.
namespace Android.Bluetooth
{
    /// <summary>The Bluetooth adapter.</summary>
    public sealed partial class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        private static readonly BluetoothAdapter Adapter = new BluetoothAdapter();

        private BluetoothAdapter()
        {
        }

        /// <summary>The machine's adapter (always present).</summary>
        public static BluetoothAdapter DefaultAdapter => Adapter;

        /// <summary>Whether the adapter is on.</summary>
        public bool IsEnabled { get; private set; } = true;

        /// <summary>Whether a device scan runs.</summary>
        public bool IsDiscovering { get; private set; }

        /// <summary>Turns the adapter on.</summary>
        public bool Enable() => IsEnabled = true;

        /// <summary>Stops a device scan.</summary>
        public bool CancelDiscovery()
        {
            IsDiscovering = false;
            return true;
        }
    }
}
