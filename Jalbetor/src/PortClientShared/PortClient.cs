using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PortClientShared
{
    /// <summary>
    /// Receive-only client of a unit's data and button ports: every chunk read from the socket is
    /// raised in order on one receive thread, as it came.
    /// </summary>
    public class PortClient : IDisposable
    {
        /// <summary>
        /// Largest chunk raised at once, bytes; set before <see cref="Init"/>.
        /// </summary>
        public int BufferSize { get; set; } = 1024;

        /// <summary>
        /// Raised with each chunk received; chunks arriving with no handler are dropped.
        /// </summary>
        public event Action<byte[]> TcpDataReceived;

        private TcpClient _client;

        /// <summary>
        /// Connects to the port and starts the receive thread; throws when the unit does not accept
        /// the connection.
        /// </summary>
        public void Init(IPAddress address, int port)
        {
            _client = new TcpClient(address.AddressFamily);
            _client.Connect(address, port);
            var stream = _client.GetStream();
            new Thread(() => Receive(stream)) { IsBackground = true, Name = "PortClient " + port }.Start();
        }

        private void Receive(NetworkStream stream)
        {
            var buffer = new byte[BufferSize];
            while (true)
            {
                int count;
                try
                {
                    count = stream.Read(buffer, 0, buffer.Length);
                }
                catch (Exception)
                {
                    return;
                }
                if (count <= 0)
                    return;
                var chunk = new byte[count];
                Buffer.BlockCopy(buffer, 0, chunk, 0, count);
                try
                {
                    TcpDataReceived?.Invoke(chunk);
                }
                catch (Exception)
                {
                    // A handler that fails on one chunk does not end reception.
                }
            }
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
