// Stand-in for Java.Net.InetAddress: an IP address; names other than localhost are not looked up, and only loopback is ever reached.
using System.Net;
using System.Net.NetworkInformation;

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

        /// <summary>Whether an echo request to a loopback address is answered in time; other addresses are never tried.</summary>
        public bool IsReachable(int timeout)
        {
            if (!IsLoopback) return false;
            try
            {
                using (var ping = new Ping()) return ping.Send(_address, System.Math.Max(1, timeout)).Status == IPStatus.Success;
            }
            catch (PingException)
            {
                return false;
            }
        }

        public override string ToString() => "/" + HostAddress;
    }
}
