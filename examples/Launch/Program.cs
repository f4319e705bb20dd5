using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Launch
{
    /// <summary>
    /// The start: does the Android host's part and nothing more. It creates the app's [Application] class,
    /// calls its OnCreate, starts the MainLauncher activity and runs the main looper until the app finishes
    /// or is stopped (Ctrl+C).
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Looper.PrepareMainLooper();
            var types = Assembly.Load("Jalbetor").GetTypes();
            var applicationType = types.First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var launcherType = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

            var application = (Application) Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            // The device scan looks for units on this machine only.
            Jalbetor.Utils.AppSettings.DeviceScanPrefix = "127.0.0.";
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                Looper.MainLooper.Quit();
            };
            application.StartActivity(new Intent(application, launcherType));
            Looper.Loop();
        }
    }
}
