// Stand-in for Java.Net.InetAddress: an IP address; names other than localhost are not looked up, and only loopback is ever reached.
using System.Net;
using System.Net.Sockets;

namespace Java.Net
{
    /// <summary>An IP address.</summary>
    public partial class InetAddress : Java.Lang.Object
    {
        private readonly IPAddress _address;

        private InetAddress(IPAddress address) => _address = address;

        public string HostAddress => _address.ToString();

        public bool IsLoopback => IPAddress.IsLoopback(_address);

        /// <summary>The address of a literal IP or localhost; other names fail as unknown (no lookup leaves this machine).</summary>
        public static InetAddress GetByName(string host)
        {
            if (string.IsNullOrEmpty(host) || host == "localhost") return new InetAddress(IPAddress.Loopback);
            if (IPAddress.TryParse(host.Trim('[', ']'), out var ip)) return new InetAddress(ip);
            throw new UnknownHostException("Unable to resolve host \"" + host + "\"");
        }

        /// <summary>Whether a loopback address answers: a TCP probe of the echo port, where a refusal also shows the host is
        /// up (what the platform does without the right to ping). On loopback the answer comes at once, well within the
        /// timeout; other addresses are never tried.</summary>
        public bool IsReachable(int timeout)
        {
            if (!IsLoopback) return false;
            using (var socket = new Socket(_address.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
            {
                try
                {
                    socket.Connect(_address, 7);
                    return true;
                }
                catch (SocketException e)
                {
                    return e.SocketErrorCode == SocketError.ConnectionRefused;
                }
            }
        }

        public override string ToString() => "/" + HostAddress;
    }
}
