/*
 * Collects small Android checks and actions: whether the caller is on the main thread, the battery
 * charge as a percentage, and stopping any Bluetooth discovery in progress.
 */
using System;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;


namespace CoreLibrary.Utils
{
    public class Helper
    {
        public static bool IsUIThread()
        {
            // From API 23 Looper exposes IsCurrentThread; older releases compare thread objects
            // instead.
            return BuildHelper.IsAtLeastAPI23() ? Looper.MainLooper.IsCurrentThread : Java.Lang.Thread.CurrentThread() == Looper.MainLooper.Thread;
        }

        // Returns a battery percentage on the range [0-100] or -1, if battery level unknown
        public static int GetBatteryLevel()
        {
            IntentFilter ifilter = new IntentFilter(Intent.ActionBatteryChanged);
            // Passing a null receiver returns the last sticky battery broadcast without
            // registering anything.
            var batteryStatusIntent = Application.Context.RegisterReceiver(null, ifilter);

            var batteryLevel = batteryStatusIntent.GetIntExtra("level", -1);
            var batteryScale = batteryStatusIntent.GetIntExtra("scale", -1);

            // Scales the level to a percentage and rounds down, e.g. level 45 of scale 50 gives
            // 90.
            return (int) Math.Floor(batteryLevel*100f/batteryScale);
        }

        public static void CancelBluetoothDiscovering()
        {
            BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;
            // Does nothing when there is no adapter, the adapter is off, or no discovery is
            // running.
            if (adapter != null)
            {
                if (adapter.IsEnabled)
                {
                    if (adapter.IsDiscovering)
                    {
                        adapter.CancelDiscovery();
                    }
                }
            }
        }
    }
}
