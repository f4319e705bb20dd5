/*
 * Shows a landscape splash screen and records whether the device reports at least 8 GB of total
 * memory. It then opens MainActivity with a fade and finishes itself. On the first launch,
 * OnResume waits half a second before the switch; on later launches, OnCreate switches at once.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Jalbetor
{
    [Activity(MainLauncher = true, ResizeableActivity = false, HardwareAccelerated = true, ScreenOrientation = ScreenOrientation.SensorLandscape)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            SetTheme(Resource.Style.Theme_Splash);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.act_splash);

            //Check memory size
            var act = (ActivityManager)GetSystemService(ActivityService);
            var memory = new ActivityManager.MemoryInfo();
            act.GetMemoryInfo(memory);
            // The threshold is in decimal bytes: 8 × 10^9, not 8 GiB.
            Utils.AppSettings.HasAtLeast8Gb = memory.TotalMem >= 8000000000;

            if (!MainApplication.FirstSplashLaunch)
            {
                StartMain();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (MainApplication.FirstSplashLaunch)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(a =>
                {
                    // The pause keeps the splash on screen briefly. The flag is cleared on the
                    // pool thread after StartMain has been posted.
                    System.Threading.Thread.Sleep(500);
                    RunOnUiThread(StartMain);
                    MainApplication.FirstSplashLaunch = false;
                });
            }
        }

        private void StartMain()
        {
            StartActivity(new Intent(this, typeof(MainActivity)));
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            // Finishing removes the splash from the back stack, so Back from the main screen does
            // not return to it.
            Finish();
        }
    }
}
