// Stand-in for Android.OS.Vibrator and VibrationEffect: vibration does nothing here.
namespace Android.OS
{
    /// <summary>A one-shot or patterned vibration.</summary>
    public partial class VibrationEffect : Java.Lang.Object
    {
        /// <summary>The device's default strength.</summary>
        public const int DefaultAmplitude = -1;

        private VibrationEffect(long milliseconds, int amplitude)
        {
            Milliseconds = milliseconds;
            Amplitude = amplitude;
        }

        public long Milliseconds { get; }

        public int Amplitude { get; }

        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect(milliseconds, amplitude);
    }

    /// <summary>The vibrator; it does nothing.</summary>
    public partial class Vibrator : Java.Lang.Object
    {
        public void Vibrate(long milliseconds)
        {
        }

        public void Vibrate(VibrationEffect vibe)
        {
        }

        public void Cancel()
        {
        }
    }
}
