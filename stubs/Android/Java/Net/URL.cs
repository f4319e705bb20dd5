// Stand-in for Java.Net.URL, URLConnection, HttpURLConnection and HttpStatus: real HTTP with System.Net.Http, to loopback hosts only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace Java.Net
{
    public enum HttpStatus
    {
        Ok = 200,
        Created = 201,
        NoContent = 204,
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        InternalError = 500,
        Unavailable = 503
    }

    /// <summary>A web address.</summary>
    public sealed partial class URL : Java.Lang.Object
    {
        private readonly Uri _uri;

        public URL(string spec)
        {
            if (!Uri.TryCreate(spec, UriKind.Absolute, out _uri)) throw new MalformedURLException("no protocol: " + spec);
        }

        public string Host => _uri.Host;

        internal Uri Uri => _uri;

        /// <summary>A connection to the address (nothing is sent until a response is asked for).</summary>
        public URLConnection OpenConnection() => new HttpURLConnection(this);

        public override string ToString() => _uri.OriginalString;
    }

    /// <summary>A connection to a URL.</summary>
    public abstract partial class URLConnection : Java.Lang.Object
    {
        protected URLConnection(URL url) => URL = url;

        public URL URL { get; }

        /// <summary>Timeouts in milliseconds (0: none).</summary>
        public int ConnectTimeout { get; set; }

        public int ReadTimeout { get; set; }

        public abstract Stream InputStream { get; }
    }

    /// <summary>An HTTP request and its response; only loopback hosts are reached, others fail as unknown hosts.</summary>
    public partial class HttpURLConnection : URLConnection
    {
        private readonly Dictionary<string, string> _requestProperties = new Dictionary<string, string>();
        private HttpResponseMessage _response;
        private byte[] _body;

        public HttpURLConnection(URL url) : base(url)
        {
        }

        public string RequestMethod { get; set; } = "GET";

        public void SetRequestProperty(string key, string value) => _requestProperties[key] = value;

        public HttpStatus ResponseCode => (HttpStatus) (int) Response().StatusCode;

        public override Stream InputStream
        {
            get
            {
                // Java throws FileNotFoundException for 404 and 410 and adds the URL to the
                // message; here every code from 400 up gives this IOException.
                if ((int) ResponseCode >= 400) throw new Java.IO.IOException("Server returned HTTP response code: " + (int) ResponseCode);
                return new MemoryStream(_body);
            }
        }

        public string GetHeaderField(string name)
        {
            var r = Response();
            if (r.Headers.TryGetValues(name, out var values) || r.Content.Headers.TryGetValues(name, out values)) return values.LastOrDefault();
            return null;
        }

        public int GetHeaderFieldInt(string name, int @default) => int.TryParse(GetHeaderField(name), out var v) ? v : @default;

        /// <summary>Sends the request once and keeps the response.</summary>
        private HttpResponseMessage Response()
        {
            if (_response != null) return _response;
            var address = InetAddress.GetByName(URL.Host);
            if (!address.IsLoopback) throw new Java.IO.IOException("Network is unreachable: " + URL.Host);
            using (var client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = Timeout(ConnectTimeout), UseProxy = false }))
            {
                // Here the two timeouts become one limit on the whole exchange, while Java's read
                // timeout applies to each read; with ReadTimeout 0 there is no overall limit, and
                // timeouts surface as IOException rather than SocketTimeoutException.
                client.Timeout = ReadTimeout > 0 ? TimeSpan.FromMilliseconds(ConnectTimeout + ReadTimeout) : System.Threading.Timeout.InfiniteTimeSpan;
                var request = new HttpRequestMessage(new HttpMethod(RequestMethod), URL.Uri);
                // POST and PUT always send an empty body, since this class offers no output stream
                // to write one.
                if (RequestMethod == "POST" || RequestMethod == "PUT") request.Content = new ByteArrayContent(Array.Empty<byte>());
                foreach (var p in _requestProperties)
                {
                    if (!request.Headers.TryAddWithoutValidation(p.Key, p.Value)) request.Content?.Headers.TryAddWithoutValidation(p.Key, p.Value);
                }
                try
                {
                    _response = client.Send(request);
                    _body = _response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                }
                catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException || e is OperationCanceledException)
                {
                    throw new Java.IO.IOException(e.Message);
                }
            }
            return _response;
        }

        private static TimeSpan Timeout(int ms) => ms > 0 ? TimeSpan.FromMilliseconds(ms) : System.Threading.Timeout.InfiniteTimeSpan;
    }

    public partial class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message)
        {
        }
    }

    public partial class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string message) : base(message)
        {
        }
    }
}
