// Stand-in for Android.Views.Animations: animations kept on a view (Animation, AlphaAnimation, interpolators); nothing moves on screen.
namespace Android.Views.Animations
{
    /// <summary>How a repeated animation restarts.</summary>
    public enum RepeatMode
    {
        Restart = 1,
        Reverse = 2
    }

    /// <summary>Maps the animation's time fraction to its progress.</summary>
    public partial interface IInterpolator
    {
        float GetInterpolation(float input);
    }

    /// <summary>An animation of a view.</summary>
    public abstract partial class Animation : Java.Lang.Object
    {
        /// <summary>RepeatCount that repeats without end.</summary>
        public const int Infinite = -1;

        /// <summary>Length in ms.</summary>
        public long Duration { get; set; }

        public int RepeatCount { get; set; }

        public RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;

        public IInterpolator Interpolator { get; set; }
    }

    /// <summary>Fades a view between two alphas.</summary>
    public partial class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
            FromAlpha = fromAlpha;
            ToAlpha = toAlpha;
        }

        public float FromAlpha { get; }

        public float ToAlpha { get; }
    }

    /// <summary>Repeats a sine wave the given number of cycles.</summary>
    public partial class CycleInterpolator : Java.Lang.Object, IInterpolator
    {
        private readonly float _cycles;

        public CycleInterpolator(float cycles) => _cycles = cycles;

        public float GetInterpolation(float input) => (float) System.Math.Sin(2 * _cycles * System.Math.PI * input);
    }
}
