// Stand-in for Android.Nfc.NfcAdapter: the host has no NFC, so GetDefaultAdapter returns null.
using Android.Content;

namespace Android.Nfc
{
    /// <summary>The NFC adapter.</summary>
    public sealed partial class NfcAdapter : Java.Lang.Object
    {
        public const string ActionNdefDiscovered = "android.nfc.action.NDEF_DISCOVERED";

        private NfcAdapter()
        {
        }

        /// <summary>The adapter, or null: this host has none.</summary>
        public static NfcAdapter GetDefaultAdapter(Context context) => null;
    }
}
