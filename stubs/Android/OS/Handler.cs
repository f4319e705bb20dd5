// Stand-in for Android.OS.Handler and Message: posts work to a looper's queue.
using System;

namespace Android.OS
{
    /// <summary>A message for a handler.</summary>
    public sealed partial class Message : Java.Lang.Object
    {
        public int What;
        public int Arg1;
        public int Arg2;
        public Java.Lang.Object Obj;

        /// <summary>The handler that receives this message.</summary>
        public Handler Target { get; set; }

        internal Action Callback;
        internal long When;

        /// <summary>A new message.</summary>
        public static Message Obtain() => new Message();

        /// <summary>Sends this message to its target.</summary>
        public void SendToTarget() => Target.SendMessage(this);
    }

    /// <summary>Posts actions and messages to a looper.</summary>
    public partial class Handler : Java.Lang.Object
    {
        private readonly Action<Message> _handleMessage;

        /// <summary>A handler on the calling thread's looper.</summary>
        public Handler() : this(Looper.MyLooper() ?? throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()"))
        {
        }

        /// <summary>A handler on the given looper.</summary>
        public Handler(Looper looper) => Looper = looper;

        /// <summary>A handler on the calling thread's looper that passes messages to the given action.</summary>
        public Handler(Action<Message> handler) : this() => _handleMessage = handler;

        /// <summary>A handler on the given looper that passes messages to the given action.</summary>
        public Handler(Looper looper, Action<Message> handler) : this(looper) => _handleMessage = handler;

        /// <summary>The looper this handler posts to.</summary>
        public Looper Looper { get; }

        /// <summary>Handles a message that has no callback.</summary>
        public virtual void HandleMessage(Message msg) => _handleMessage?.Invoke(msg);

        /// <summary>Runs a message's callback, else HandleMessage.</summary>
        public virtual void DispatchMessage(Message msg)
        {
            if (msg.Callback != null) msg.Callback();
            else HandleMessage(msg);
        }

        /// <summary>Queues an action.</summary>
        public bool Post(Action action) => PostDelayed(action, 0);

        /// <summary>Queues an action to run after a delay in milliseconds.</summary>
        public bool PostDelayed(Action action, long delayMillis) =>
            SendMessageDelayed(new Message { Callback = action }, delayMillis);

        /// <summary>Queues a message.</summary>
        public bool SendMessage(Message msg) => SendMessageDelayed(msg, 0);

        /// <summary>Queues an empty message with a code.</summary>
        public bool SendEmptyMessage(int what) => SendMessage(ObtainMessage(what));

        /// <summary>Queues a message after a delay in milliseconds.</summary>
        public bool SendMessageDelayed(Message msg, long delayMillis)
        {
            msg.Target = this;
            Looper.Queue.Enqueue(msg, MessageQueue.Now + Math.Max(0, delayMillis));
            return true;
        }

        public Message ObtainMessage() => new Message { Target = this };

        public Message ObtainMessage(int what) => new Message { Target = this, What = what };

        public Message ObtainMessage(int what, Java.Lang.Object obj) => new Message { Target = this, What = what, Obj = obj };

        public Message ObtainMessage(int what, int arg1, int arg2) => new Message { Target = this, What = what, Arg1 = arg1, Arg2 = arg2 };

        /// <summary>Whether a message with this code is queued for this handler.</summary>
        public bool HasMessages(int what) => Looper.Queue.Has(m => m.Target == this && m.Callback == null && m.What == what);

        /// <summary>Drops this handler's queued messages with this code.</summary>
        public void RemoveMessages(int what) => Looper.Queue.Remove(m => m.Target == this && m.Callback == null && m.What == what);

        /// <summary>Drops this handler's queued messages and actions (token null: all of them).</summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Looper.Queue.Remove(m => m.Target == this && (token == null || m.Obj == token));
    }
}
