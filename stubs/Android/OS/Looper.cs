// Stand-in for Android.OS.Looper and MessageQueue: a message loop on the thread that runs Loop().
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    /// <summary>Runs a thread's message queue.</summary>
    public sealed partial class Looper : Java.Lang.Object
    {
        private static readonly object MainLock = new object();

        [System.ThreadStatic] private static Looper _current;

        private static Looper _main;

        private Looper()
        {
            Queue = new MessageQueue();
            Thread = Java.Lang.Thread.CurrentThread();
            _current = this;
        }

        /// <summary>The main looper; bound to the thread that calls PrepareMainLooper, else to the first thread that asks for it.</summary>
        public static Looper MainLooper
        {
            get
            {
                lock (MainLock)
                {
                    return _main ?? (_main = _current ?? new Looper());
                }
            }
        }

        /// <summary>The queue of this looper.</summary>
        public MessageQueue Queue { get; }

        /// <summary>The thread of this looper.</summary>
        public Java.Lang.Thread Thread { get; }

        /// <summary>Whether the caller runs on this looper's thread.</summary>
        public bool IsCurrentThread => Thread == Java.Lang.Thread.CurrentThread();

        /// <summary>The looper of the calling thread, or null.</summary>
        public static Looper MyLooper() => _current;

        /// <summary>Creates a looper for the calling thread.</summary>
        public static void Prepare()
        {
            if (_current != null)
            {
                throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
            }
            new Looper();
        }

        /// <summary>Makes the calling thread's looper the main looper.</summary>
        public static void PrepareMainLooper()
        {
            lock (MainLock)
            {
                if (_current == null)
                {
                    new Looper();
                }
                _main = _current;
            }
        }

        /// <summary>Runs the calling thread's queue until Quit.</summary>
        public static void Loop()
        {
            var me = _current ?? throw new Java.Lang.RuntimeException("No Looper; Looper.Prepare() wasn't called on this thread.");
            me.Queue.Run();
        }

        /// <summary>Ends the running Loop; messages still queued are dropped.</summary>
        public void Quit() => Queue.Quit(false);

        /// <summary>Ends the running Loop once the messages already due have run.</summary>
        public void QuitSafely() => Queue.Quit(true);
    }

    /// <summary>The timed queue of a looper.</summary>
    public sealed partial class MessageQueue : Java.Lang.Object
    {
        /// <summary>Called when the queue has nothing due; return false to be removed.</summary>
        public interface IIdleHandler
        {
            bool QueueIdle();
        }

        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        private readonly List<Message> _messages = new List<Message>();

        private readonly List<IIdleHandler> _idleHandlers = new List<IIdleHandler>();

        private bool _quit;

        private bool _quitSafely;

        internal static long Now => Clock.ElapsedMilliseconds;

        /// <summary>Adds an idle handler.</summary>
        public void AddIdleHandler(IIdleHandler handler)
        {
            lock (_messages) _idleHandlers.Add(handler);
        }

        /// <summary>Removes an idle handler.</summary>
        public void RemoveIdleHandler(IIdleHandler handler)
        {
            lock (_messages) _idleHandlers.Remove(handler);
        }

        internal void Enqueue(Message message, long when)
        {
            lock (_messages)
            {
                message.When = when;
                var i = _messages.Count;
                while (i > 0 && _messages[i - 1].When > when) i--;
                _messages.Insert(i, message);
                Monitor.PulseAll(_messages);
            }
        }

        internal bool Has(System.Predicate<Message> match)
        {
            lock (_messages) return _messages.Exists(match);
        }

        internal void Remove(System.Predicate<Message> match)
        {
            lock (_messages) _messages.RemoveAll(match);
        }

        internal void Quit(bool safely)
        {
            lock (_messages)
            {
                _quit = true;
                _quitSafely = safely;
                Monitor.PulseAll(_messages);
            }
        }

        internal void Run()
        {
            lock (_messages) _quit = false;
            while (true)
            {
                Message next = null;
                IIdleHandler[] idle = null;
                lock (_messages)
                {
                    var due = _messages.Count > 0 && _messages[0].When <= Now;
                    if (_quit && (!_quitSafely || !due))
                    {
                        if (!_quitSafely) _messages.Clear();
                        return;
                    }
                    if (due)
                    {
                        next = _messages[0];
                        _messages.RemoveAt(0);
                    }
                    else if (_idleHandlers.Count > 0)
                    {
                        idle = _idleHandlers.ToArray();
                    }
                    else
                    {
                        Monitor.Wait(_messages, _messages.Count > 0 ? (int) System.Math.Max(1, _messages[0].When - Now) : Timeout.Infinite);
                        continue;
                    }
                }
                if (next != null)
                {
                    next.Target.DispatchMessage(next);
                    continue;
                }
                foreach (var handler in idle)
                {
                    if (!handler.QueueIdle()) RemoveIdleHandler(handler);
                }
                lock (_messages)
                {
                    if (!_quit && (_messages.Count == 0 || _messages[0].When > Now))
                    {
                        Monitor.Wait(_messages, _messages.Count > 0 ? (int) System.Math.Max(1, _messages[0].When - Now) : Timeout.Infinite);
                    }
                }
            }
        }
    }
}
