/*
 * Decides whether a fling between two touch events counts as a swipe in a given direction. The
 * travel along the axis must exceed the distance threshold in the expected direction, and the
 * absolute velocity must exceed the speed threshold.
 */
using Android.Views;

namespace Jalbetor.Classes
{
    public class SwipeDetector
    {
		private readonly int _swipeDistance;
		private readonly int _swipeVelocity;
		
		private const int DEFAULT_SWIPE_MIN_DISTANCE = 120;
		private const int DEFAULT_SWIPE_THRESHOLD_VELOCITY = 200;

		public SwipeDetector()
		{
			_swipeDistance = DEFAULT_SWIPE_MIN_DISTANCE;
			_swipeVelocity = DEFAULT_SWIPE_THRESHOLD_VELOCITY;
		}

		public SwipeDetector(int distance, int velocity)
		{
			_swipeDistance = distance;
			_swipeVelocity = velocity;
		}
		
        public bool IsDownSwipe(MotionEvent e1, MotionEvent e2, float velocityY)
		{
			return IsSwipe(e2.GetY(), e1.GetY(), velocityY);
		}

		public bool IsUpSwipe(MotionEvent e1, MotionEvent e2, float velocityY)
        {
			return IsSwipe(e1.GetY(), e2.GetY(), velocityY);
        }

		public bool IsLeftSwipe(MotionEvent e1, MotionEvent e2, float velocityX)
        {
			return IsSwipe(e1.GetX(), e2.GetX(), velocityX);
        }

		public bool IsRightSwipe(MotionEvent e1, MotionEvent e2, float velocityX)
        {
			return IsSwipe(e2.GetX(), e1.GetX(), velocityX);
        }
		
		/// <summary>
		/// a minus b must be larger than the threshold, and each direction passes its coordinates
		/// in the order that makes its travel positive. Example: an up swipe from Y 500 to 350
		/// gives 150, which is over the default 120.
		/// </summary>
		private bool IsSwipeDistance(float a, float b)
        {
			return ((a - b) > _swipeDistance);
        }

		private bool IsSwipeSpeed(float v)
        {
			return (System.Math.Abs(v) > _swipeVelocity);
        }

		private bool IsSwipe(float a, float b, float v)
        {
			return (IsSwipeDistance(a, b) && IsSwipeSpeed(v));
        }
    }
}
