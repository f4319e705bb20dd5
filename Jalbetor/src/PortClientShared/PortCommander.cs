using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace PortClientShared
{
    /// <summary>
    /// Request/reply client of a unit's identity, command and battery ports.
    /// Protocol: each request is one ASCII line ending in "\n", the mnemonic and its value or
    /// arguments separated by single spaces ("GAIN 20", "CALIBR VALUES 3"). The unit answers each
    /// request with one line: "OK", "OK " followed by the space-separated reply fields, or "ERR".
    /// </summary>
    public class PortCommander : IDisposable
    {
        /// <summary>
        /// How long a reply may take before the port counts as lost.
        /// </summary>
        public int ReplyTimeout { get; set; } = 5000;

        private TcpClient _client;
        private StreamReader _reader;
        private StreamWriter _writer;
        private int _unreadReplies;
        private readonly object _locker = new object();

        /// <summary>
        /// Connects to the port; throws when the unit does not accept the connection.
        /// </summary>
        public void Init(IPAddress address, int port)
        {
            _client = new TcpClient(address.AddressFamily) { NoDelay = true, ReceiveTimeout = ReplyTimeout };
            _client.Connect(address, port);
            var stream = _client.GetStream();
            _reader = new StreamReader(stream, Encoding.ASCII);
            _writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true };
        }

        /// <summary>
        /// Sends the command and, when waiting, reads its reply into it. Throws when the
        /// connection is lost or the reply does not come in time.
        /// </summary>
        public void PerformCommand(Command command, bool waitReply = true)
        {
            lock (_locker)
            {
                // Replies of commands sent without waiting are skipped, so every reply meets its request.
                for (; _unreadReplies > 0; _unreadReplies--)
                    ReadReply();
                _writer.WriteLine(command.Text);
                if (waitReply)
                    command.SetReply(ReadReply());
                else
                    _unreadReplies++;
            }
        }

        private string ReadReply()
        {
            return _reader.ReadLine() ?? throw new IOException("The unit closed the connection.");
        }

        public void Close()
        {
            _client?.Close();
        }

        public void Dispose()
        {
            Close();
            _client = null;
        }
    }
}
