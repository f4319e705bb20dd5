/*
 * Image button that, while held, keeps firing clicks. The first repeat comes after 500 ms, and
 * later ones every 100 ms until the press ends. Ticks counts the repeats since the last press.
 * When SingleClick is set, the repeat timer is never started, and a short vibration goes with each
 * normal click instead.
 */
using System;
using System.Timers;

using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;

using CoreLibrary.Utils;

namespace CoreLibrary.Controls
{
    public class RepeatImageButton : AppCompatImageButton
    {
        protected RepeatImageButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public RepeatImageButton(Context context) : this(context, null)
        {
        }

        public RepeatImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Field initializers run before this body, so the first interval is the 500 ms delay.
            _repeatTimer = new Timer
            {
                Interval = _delay,
                Enabled = false,
                AutoReset = true
            };
            _repeatTimer.Elapsed += RepeatTimerOnElapsed;
            _vibrator = (Vibrator)context.GetSystemService(Context.VibratorService);
        }

        private readonly Timer _repeatTimer;
        private readonly Vibrator _vibrator = null;

        private int _delay = 500;
        private int _updateTime = 100;

        public bool SingleClick { get; set; }

        public bool EnableVibrate { get; set; } = true;

        public bool IsStarted { get; protected set; } = false;

        public int Ticks { get; protected set; }

        public override bool PerformClick()
        {
            // In repeat mode, the vibration already happens on the press, so it is skipped here.
            if (SingleClick && EnableVibrate)
            {
                PerformVibrate();
            }

            return base.PerformClick();
        }

        protected void PerformVibrate()
        {
            // API 26 and later take a VibrationEffect. Older versions use the plain millisecond
            // overload. Both give a 10 ms pulse.
            if (BuildHelper.IsAtLeastAPI26())
            {
                _vibrator.Vibrate(VibrationEffect.CreateOneShot(10, VibrationEffect.DefaultAmplitude));
            }
            else
            {
                _vibrator.Vibrate(10);
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!SingleClick)
            {
                switch (e.Action)
                {
                    case MotionEventActions.Down:
                        Ticks = 0;
                        _repeatTimer.Enabled = true;
                        _repeatTimer.Start();
                        if (EnableVibrate)
                        {
                            PerformVibrate();
                        }
                        break;
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        _repeatTimer.Stop();
                        // Restores the initial delay, which the elapsed handler had shortened, so
                        // the next press waits 500 ms again.
                        _repeatTimer.Interval = _delay;
                        IsStarted = false;
                        break;
                }
            }

            // The base touch handling still runs in both modes.
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// System.Timers raises Elapsed on a worker thread, so the click is posted to the UI
        /// thread. Held for 1 s, the button gets repeats at about 500, 600, 700, 800, 900 and 1000
        /// ms.
        /// </summary>
        protected void RepeatTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            IsStarted = true;
            Ticks++;
            _repeatTimer.Interval = _updateTime;
            Post(() => CallOnClick());
        }
    }
}
