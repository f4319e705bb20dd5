// Stand-in for Java.Lang.Thread: one object per running thread, so threads compare by reference; subclasses run Run() on a new thread.
using System.Threading;

namespace Java.Lang
{
    /// <summary>A thread.</summary>
    public partial class Thread : Object
    {
        private static readonly ThreadLocal<Thread> Current = new ThreadLocal<Thread>(() => new Thread(System.Threading.Thread.CurrentThread));

        private readonly System.Threading.Thread _thread;

        private Thread(System.Threading.Thread thread) => _thread = thread;

        /// <summary>A thread that runs Run() once started.</summary>
        protected Thread(string name)
        {
            _thread = new System.Threading.Thread(() =>
            {
                Current.Value = this;
                Run();
            }) { Name = name, IsBackground = true };
        }

        public static Thread CurrentThread() => Current.Value;

        public string Name => _thread.Name;

        public bool IsAlive => _thread.IsAlive;

        public virtual void Start() => _thread.Start();

        /// <summary>What the thread does.</summary>
        public virtual void Run()
        {
        }
    }
}
