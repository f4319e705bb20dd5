namespace CommunicationShared
{
    /// <summary>
    /// A request to the communication engine; the engine dispatches on <see cref="MessageType"/>.
    /// </summary>
    public abstract class Message
    {
        public MessageType MessageType { get; }

        protected Message(MessageType messageType)
        {
            MessageType = messageType;
        }
    }
}
