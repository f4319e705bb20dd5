using System.Collections.Generic;

namespace CommunicationShared
{
    /// <summary>
    /// Thread-safe FIFO of the engine's messages.
    /// </summary>
    public class MessageQueue
    {
        private readonly Queue<Message> _messages = new Queue<Message>();

        public void PushMessage(Message message)
        {
            lock (_messages)
                _messages.Enqueue(message);
        }

        /// <summary>
        /// The oldest message, or null when the queue is empty.
        /// </summary>
        public Message GetNextMessage()
        {
            lock (_messages)
                return _messages.Count > 0 ? _messages.Dequeue() : null;
        }
    }
}
