// Stand-in for Java.Net (URL, HttpURLConnection, InetAddress): real HTTP and reachability checks, to loopback hosts only.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Java.Net
{
    /// <summary>HTTP status codes.</summary>
    public enum HttpStatus
    {
        Ok = 200,
        NotFound = 404
    }

    /// <summary>A host could not be found or may not be reached from here.</summary>
    public partial class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string message) : base(message) { }
    }

    /// <summary>An address of a host.</summary>
    public partial class InetAddress : Java.Lang.Object
    {
        private readonly IPAddress _address;

        private InetAddress(IPAddress address) => _address = address;

        /// <summary>The address of a host name or literal address.</summary>
        public static InetAddress GetByName(string host) =>
            new InetAddress(IPAddress.TryParse(host, out var ip) ? ip : Dns.GetHostAddresses(host).First());

        public string HostAddress => _address.ToString();

        /// <summary>
        /// Whether the host answers within the timeout: a TCP connection to its echo port, where a refusal counts as an answer.
        /// Hosts outside loopback are never tried.
        /// </summary>
        public bool IsReachable(int timeout)
        {
            if (!IPAddress.IsLoopback(_address)) return false;
            using (var client = new TcpClient(_address.AddressFamily))
            {
                try
                {
                    return client.ConnectAsync(_address, 7).Wait(timeout);
                }
                catch (AggregateException e) when (e.InnerException is SocketException s)
                {
                    return s.SocketErrorCode == SocketError.ConnectionRefused;
                }
            }
        }

        /// <summary>Whether the host name resolves to loopback addresses only.</summary>
        internal static bool IsLoopbackHost(string host)
        {
            try
            {
                var addresses = IPAddress.TryParse(host, out var ip) ? new[] { ip } : Dns.GetHostAddresses(host);
                return addresses.Length > 0 && addresses.All(IPAddress.IsLoopback);
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    /// <summary>An address of a resource.</summary>
    public partial class URL : Java.Lang.Object
    {
        private readonly Uri _uri;

        public URL(string spec) => _uri = new Uri(spec);

        /// <summary>A connection to the resource; nothing is sent before a response is asked for.</summary>
        public URLConnection OpenConnection() => new HttpURLConnection(_uri);

        public override string ToString() => _uri.ToString();
    }

    /// <summary>A connection to a resource.</summary>
    public abstract partial class URLConnection : Java.Lang.Object
    {
        /// <summary>Timeouts in milliseconds (0: none).</summary>
        public int ConnectTimeout { get; set; }

        public int ReadTimeout { get; set; }
    }

    /// <summary>An HTTP connection: the request is sent when the response is first read.</summary>
    public partial class HttpURLConnection : URLConnection
    {
        private readonly Uri _uri;
        private readonly HttpRequestMessage _request;
        private HttpResponseMessage _response;

        internal HttpURLConnection(Uri uri)
        {
            _uri = uri;
            _request = new HttpRequestMessage(HttpMethod.Get, uri);
        }

        /// <summary>GET, POST, ...</summary>
        public string RequestMethod
        {
            get => _request.Method.Method;
            set => _request.Method = new HttpMethod(value);
        }

        public void SetRequestProperty(string key, string value)
        {
            _request.Headers.Remove(key);
            _request.Headers.TryAddWithoutValidation(key, value);
        }

        /// <summary>The status of the response.</summary>
        public HttpStatus ResponseCode => (HttpStatus) (int) Response.StatusCode;

        /// <summary>The body of the response.</summary>
        public Stream InputStream => Response.Content.ReadAsStream();

        /// <summary>A header of the response as a number, else the default.</summary>
        public int GetHeaderFieldInt(string name, int defaultValue) =>
            Response.Headers.TryGetValues(name, out var values) && int.TryParse(values.FirstOrDefault(), out var value) ? value : defaultValue;

        private HttpResponseMessage Response
        {
            get
            {
                if (_response != null) return _response;
                if (!InetAddress.IsLoopbackHost(_uri.Host)) throw new UnknownHostException("Unable to resolve host \"" + _uri.Host + "\"");
                var timeout = ConnectTimeout + ReadTimeout;
                using (var client = new HttpClient { Timeout = timeout > 0 ? TimeSpan.FromMilliseconds(timeout) : System.Threading.Timeout.InfiniteTimeSpan })
                {
                    try
                    {
                        _response = client.Send(_request);
                        _response.Content.LoadIntoBufferAsync().Wait();
                    }
                    catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is AggregateException)
                    {
                        throw new Java.IO.IOException(e.Message);
                    }
                }
                return _response;
            }
        }
    }
}
