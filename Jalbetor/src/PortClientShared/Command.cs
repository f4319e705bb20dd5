namespace PortClientShared
{
    /// <summary>
    /// One request to a unit and its reply, carried by <see cref="PortCommander"/>.
    /// </summary>
    public class Command
    {
        /// <summary>
        /// The request line as sent: the mnemonic, then the value or arguments after one space.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// True once the unit has confirmed the request with "OK".
        /// </summary>
        public bool IsExecuted { get; internal set; }

        /// <summary>
        /// Fields of the reply, without the "OK"; empty for a plain confirmation.
        /// </summary>
        public string Value { get; internal set; } = "";

        private Command(string text)
        {
            Text = text;
        }

        /// <summary>
        /// A setting command, for example ("GAIN", "20") gives "GAIN 20"; a null value sends the
        /// mnemonic alone.
        /// </summary>
        public static Command WriteCommand(string mnemonic, string value = null)
        {
            return new Command(value == null ? mnemonic : mnemonic + " " + value);
        }

        /// <summary>
        /// A query whose reply fields end up in <see cref="Value"/>; arguments are already joined
        /// to the mnemonic.
        /// </summary>
        public static Command ReadCommand(string mnemonic)
        {
            return new Command(mnemonic);
        }

        internal void SetReply(string reply)
        {
            IsExecuted = reply == "OK" || reply.StartsWith("OK ");
            Value = IsExecuted && reply.Length > 3 ? reply.Substring(3) : "";
        }
    }
}
