// Stand-in for Android.OS.HandlerThread and ThreadPriority: a thread that runs its own Looper.
using System.Threading;

namespace Android.OS
{
    /// <summary>Thread priorities (nice values).</summary>
    public enum ThreadPriority
    {
        Default = 0,
        Lowest = 19,
        Background = 10,
        Foreground = -2,
        Display = -4,
        UrgentDisplay = -8
    }

    /// <summary>A thread with a looper; handlers made on it (e.g. in OnLooperPrepared) post to it.</summary>
    public partial class HandlerThread : Java.Lang.Thread
    {
        private readonly ManualResetEventSlim _prepared = new ManualResetEventSlim();
        private Looper _looper;

        public HandlerThread(string name) : this(name, (int) ThreadPriority.Default)
        {
        }

        public HandlerThread(string name, int priority) : base(name) => Priority = priority;

        public int Priority { get; }

        /// <summary>The thread's looper; waits until the thread has prepared it (null if not started).</summary>
        public Looper Looper
        {
            get
            {
                if (!IsAlive && _looper == null) return null;
                _prepared.Wait();
                return _looper;
            }
        }

        /// <summary>Called on the thread before its loop starts.</summary>
        protected virtual void OnLooperPrepared()
        {
        }

        public override void Run()
        {
            Looper.Prepare();
            _looper = Looper.MyLooper();
            _prepared.Set();
            OnLooperPrepared();
            Looper.Loop();
        }

        /// <summary>Stops the loop; messages not yet run are dropped.</summary>
        public bool Quit()
        {
            var looper = Looper;
            looper?.Quit();
            return looper != null;
        }

        /// <summary>Stops the loop once the messages already due have run.</summary>
        public bool QuitSafely()
        {
            var looper = Looper;
            looper?.QuitSafely();
            return looper != null;
        }
    }
}
