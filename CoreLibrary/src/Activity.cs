/*
 * Base activity that requires Bluetooth: after the BaseActivity setup it looks up the default
 * Bluetooth adapter, and if there is none it shows a long toast and finishes. Otherwise it also
 * fetches the NFC adapter. Subclasses then use HasBluetooth, HasNFC and IsNFCIntent to branch on
 * hardware and on incoming intents.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Nfc;
using Android.OS;
using Android.Widget;

namespace CoreLibrary
{
    public abstract class Activity : BaseActivity
    {
        public NfcAdapter NfcAdapter { get; private set; }
        public BluetoothAdapter BtAdapter { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Get the hardware features.
            BtAdapter = BluetoothAdapter.DefaultAdapter;

            // Check the Bluetooth.
            if (!HasBluetooth())
            {
                Toast.MakeText(this, Resource.String.Error_Bluetooth_NotAvailable, ToastLength.Long).Show();
                Finish();
                // Returning here leaves NfcAdapter null, so on a device without Bluetooth HasNFC
                // reports false even if NFC hardware exists.
                return;
            }

            // Get the hardware features.
            NfcAdapter = NfcAdapter.GetDefaultAdapter(this);
        }

        public void IntentEnableBT()
        {
            var intentEnableBt = new Intent(BluetoothAdapter.ActionRequestEnable);
            // Request code 1 tags this request, so its result comes back to OnActivityResult with
            // that code.
            StartActivityForResult(intentEnableBt, 1);
        }

        public bool HasBluetooth()
        {
            return BtAdapter != null;
        }

        public bool HasNFC()
        {
            return NfcAdapter != null;
        }

        public bool IsNFCIntent(Intent intent)
        {
            // Calling Equals on the constant means a null intent Action gives false rather than
            // throwing.
            return NfcAdapter.ActionNdefDiscovered.Equals(intent.Action);
        }
    }
}
