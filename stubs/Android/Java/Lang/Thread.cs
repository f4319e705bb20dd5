// Stand-in for Java.Lang.Thread: one object per running thread, so threads compare by reference.
using System.Threading;

namespace Java.Lang
{
    /// <summary>A thread of the host.</summary>
    public partial class Thread : Object
    {
        private static readonly ThreadLocal<Thread> Current = new ThreadLocal<Thread>(() => new Thread(System.Threading.Thread.CurrentThread));

        private readonly System.Threading.Thread _thread;

        private Thread(System.Threading.Thread thread) => _thread = thread;

        /// <summary>The thread that runs the caller.</summary>
        public static Thread CurrentThread() => Current.Value;

        /// <summary>The thread's name.</summary>
        public string Name => _thread.Name;
    }
}
