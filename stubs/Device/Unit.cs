// Stand-in for one measuring unit: serves its identity, command, data, button and battery ports on a loopback address.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Device
{
    /// <summary>
    /// One unit on one 127.x address. Requests are text lines, each answered by one line ("OK", "OK fields" or
    /// "ERR"); settings are kept and shape the data frames (16-byte header, then int16 samples) it streams after
    /// each "BUTTON 1", computed by <see cref="Reflector"/>. Received settings and BLINK are written to
    /// <see cref="Output"/>.
    /// </summary>
    public class Unit : IDisposable
    {
        public const int IdentityPort = 2755, CommandPort = 2757, DataPort = 2758, ButtonPort = 2759, BatteryPort = 2760;

        /// <summary>The replies of the battery port, by request.</summary>
        public static readonly IReadOnlyDictionary<string, string> Battery = new Dictionary<string, string>
        {
            { "STATUS", "4352 0 0" }, { "SAFETY", "0 0" }, { "LEVEL", "80 76" }, { "AVERAGE CURRENT", "-700 -650" },
            { "REMAINING CAPACITY", "2400 2300" }, { "REMAINING CHARGING TIME", "0 0" }, { "CHARGE CAPACITY", "4200 4100" },
            { "DESIGN CAPACITY", "5000 5000" }, { "TEMPERATURE", "2982 2990" }
        };

        private static readonly Dictionary<string, string> Diagnostics = new Dictionary<string, string>
        {
            { "AV ERROR", "NO" }, { "HV ERROR", "NO" }, { "CALIBR ERROR", "NO" }, { "AV TIMES", "12 13" }, { "HV TIMES", "12 13" },
            { "AV STATE", "YES" }, { "HV STATE", "YES" }, { "INA STATE", "YES YES YES" }, { "INA VALUES", "12000 150 12000 150" },
            { "FPGA TEMPERATURE", "4500" }, { "BOARD TEMPERATURE", "4500" }, { "CALIBR COUNT", "32" },
            { "CALIBR VALUES", "-10 10 -20 20 -30 30" }
        };

        private static readonly string[] SetCommands =
        {
            "MAIN STATE", "MEASURING STATE", "LED MASK", "LASER", "ZONDER FREQUENCY", "ZONDER PERIODS", "AMP0", "AMP20", "GAIN",
            "TGC X 100", "TGC DELAY", "AVERAGING", "TRANSMITTER 8X4 SINGLE", "TRANSMITTER 8X4 QUADRO", "TRANSMITTER 8X4 PAIR",
            "TRANSMITTER 16X4 SINGLE", "TRANSMITTER 16X4 QUADRO", "TRANSMITTER 16X4 PAIR", "VECTOR LENGTH", "CHIRP VALUES",
            "CHIRP CLEAR", "RECEIVING AUTO", "RECEIVING MANUAL ON", "RECEIVING MANUAL OFF", "ENABLE HV", "DISABLE HV",
            "ENABLE AV", "DISABLE AV", "BUTTON"
        };

        public string Address { get; }
        public string Serial { get; set; }
        public string Mac { get; set; }
        /// <summary>Identity VERSION reply; its fourth '|' field is the firmware the app checks.</summary>
        public string Version { get; set; } = "1 | 0 | 0 | 2.43.0";
        public TextWriter Output { get; set; } = Console.Out;

        public int MainState { get; private set; }
        public int MeasuringState { get; private set; }
        public int VectorLength { get; private set; } = 4096;
        public int Averaging { get; private set; } = 1;
        public int Frequency { get; private set; } = 50;
        public float Periods { get; private set; } = 1f;
        /// <summary>An element (0..31) that sends nothing in the self-check, as a broken sensor; -1 is none.</summary>
        public int FaultySensor { get; set; } = -1;
        public int SingleTransmitter { get; private set; }
        public int QuadroTransmitter { get; private set; }
        /// <summary>Last value of each setting received, by mnemonic.</summary>
        public IReadOnlyDictionary<string, string> Settings => new Dictionary<string, string>(_settings);
        /// <summary>Raised after each data shot has been written out.</summary>
        public event Action<int> ShotSent;

        private readonly ConcurrentDictionary<string, string> _settings = new ConcurrentDictionary<string, string>();
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly List<Stream> _dataStreams = new List<Stream>(), _buttonStreams = new List<Stream>();
        private readonly BlockingCollection<int> _shots = new BlockingCollection<int>();
        private int _pair1, _pair2;
        private string _framesKey;
        private List<byte[]> _frames;

        /// <summary>A unit on <paramref name="address"/>, which must lie in 127.0.0.0/8.</summary>
        public Unit(string address)
        {
            var ip = IPAddress.Parse(address);
            if (ip.AddressFamily != AddressFamily.InterNetwork || ip.GetAddressBytes()[0] != 127)
                throw new ArgumentException("The stand-in unit serves loopback addresses (127.x) only.", nameof(address));
            Address = address;
            var b = ip.GetAddressBytes();
            Serial = $"SIM-{b[1]:D3}{b[2]:D3}{b[3]:D3}";
            Mac = $"02:00:7F:{b[1]:X2}:{b[2]:X2}:{b[3]:X2}";
        }

        /// <summary>Opens the five ports and starts serving them.</summary>
        public void Start()
        {
            Listen(IdentityPort, stream => Serve(stream, Identity));
            Listen(CommandPort, stream => Serve(stream, Command));
            Listen(DataPort, stream => Keep(_dataStreams, stream));
            Listen(ButtonPort, stream => Keep(_buttonStreams, stream));
            Listen(BatteryPort, stream => Serve(stream, line => Battery.TryGetValue(line, out var v) ? "OK " + v : "ERR"));
            new Thread(SendShots) { IsBackground = true, Name = "Unit data " + Address }.Start();
        }

        /// <summary>Presses the unit's button: writes "BUTTON n" on the button port.</summary>
        public void Press(int button)
        {
            var bytes = Encoding.ASCII.GetBytes("BUTTON " + button);
            lock (_buttonStreams)
            {
                foreach (var stream in _buttonStreams.ToList())
                {
                    try { stream.Write(bytes, 0, bytes.Length); }
                    catch (Exception) { _buttonStreams.Remove(stream); }
                }
                // Keeps button messages apart, one per read on the app's side.
                Thread.Sleep(60);
            }
        }

        public void Dispose()
        {
            _shots.CompleteAdding();
            lock (_clients)
            {
                _listeners.ForEach(l => l.Stop());
                _clients.ForEach(c => c.Close());
                _clients.Clear();
            }
        }

        private void Listen(int port, Action<NetworkStream> serve)
        {
            var listener = new TcpListener(IPAddress.Parse(Address), port);
            listener.Start();
            _listeners.Add(listener);
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    NetworkStream stream;
                    try
                    {
                        client = listener.AcceptTcpClient();
                        client.NoDelay = true;
                        stream = client.GetStream();
                    }
                    catch (Exception) { return; }
                    lock (_clients)
                    {
                        // A connection accepted as the unit goes away is closed with the rest.
                        if (_shots.IsAddingCompleted) { client.Close(); return; }
                        _clients.Add(client);
                    }
                    // A connection closed by Stop ends its thread quietly.
                    new Thread(() => { try { serve(stream); } catch (Exception) { } }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true, Name = $"Unit {Address}:{port}" }.Start();
        }

        private static void Keep(List<Stream> streams, Stream stream)
        {
            lock (streams)
                streams.Add(stream);
        }

        private static void Serve(Stream stream, Func<string, string> answer)
        {
            try
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true };
                string line;
                while ((line = reader.ReadLine()) != null)
                    writer.WriteLine(answer(line.Trim('\r', '\0', ' ')));
            }
            catch (Exception)
            {
                // The app closed the connection.
            }
        }

        private string Identity(string line)
        {
            switch (line)
            {
                case "SERIAL": return "OK " + Serial;
                case "MAC": return "OK " + Mac;
                case "VERSION": return "OK " + Version;
                case "BLINK":
                    Output.WriteLine($"{Address}: BLINK");
                    return "OK";
                default: return "ERR";
            }
        }

        private string Command(string line)
        {
            var read = Diagnostics.Keys.FirstOrDefault(k => line == k || line.StartsWith(k + " "));
            if (read != null)
                return "OK " + Diagnostics[read];
            var set = SetCommands.Where(k => line == k || line.StartsWith(k + " ")).OrderByDescending(k => k.Length).FirstOrDefault();
            if (set == null)
                return "ERR";
            var value = line.Substring(set.Length).Trim();
            if (set == "BUTTON")
            {
                if (value == "1")
                    _shots.TryAdd(MeasuringState);
                return "OK";
            }
            _settings[set] = value;
            Output.WriteLine($"{Address}: {line}");
            var number = Parse(value);
            switch (set)
            {
                case "MAIN STATE": MainState = (int)number; break;
                case "VECTOR LENGTH": VectorLength = Math.Clamp((int)number, 1, 4096); break;
                case "AVERAGING": Averaging = Math.Clamp((int)number, 1, 16); break;
                case "ZONDER FREQUENCY": Frequency = (int)number; break;
                case "ZONDER PERIODS": Periods = number; break;
                case "TRANSMITTER 8X4 SINGLE": case "TRANSMITTER 16X4 SINGLE": SingleTransmitter = (int)number; break;
                case "TRANSMITTER 8X4 QUADRO": case "TRANSMITTER 16X4 QUADRO": QuadroTransmitter = (int)number; break;
                case "TRANSMITTER 8X4 PAIR": case "TRANSMITTER 16X4 PAIR":
                    var pair = value.Split(' ');
                    _pair1 = (int)Parse(pair[0]);
                    _pair2 = (int)Parse(pair.Last());
                    break;
                case "MEASURING STATE":
                    MeasuringState = (int)number;
                    // Self-check starts by itself: the app sends no trigger for it.
                    if (MeasuringState == 9)
                        Task.Delay(100).ContinueWith(t => _shots.TryAdd(9));
                    break;
            }
            return "OK";
        }

        // First number of a value; both '.' and ',' are decimal separators.
        private static float Parse(string value)
        {
            float.TryParse(value.Split(' ')[0].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var v);
            return v;
        }

        private void SendShots()
        {
            foreach (var state in _shots.GetConsumingEnumerable())
            {
                foreach (var frame in Frames(state))
                {
                    lock (_dataStreams)
                    {
                        foreach (var stream in _dataStreams.ToList())
                        {
                            try { stream.Write(frame, 0, frame.Length); }
                            catch (Exception) { _dataStreams.Remove(stream); }
                        }
                    }
                }
                ShotSent?.Invoke(state);
            }
        }

        // The frames of one shot in the given measuring state; built once per set of settings.
        private List<byte[]> Frames(int state)
        {
            var key = $"{state} {MainState} {VectorLength} {Averaging} {Frequency} {Periods} {SingleTransmitter} {QuadroTransmitter} {_pair1} {_pair2} " +
                      $"{Reflector.Depth} {Reflector.X} {Reflector.Y} {Reflector.Velocity} {Reflector.Delay} {Reflector.SurfaceWave} {FaultySensor}";
            if (key == _framesKey)
                return _frames;
            var frames = new List<byte[]>();
            var shots = Columns - 1;
            switch (state)
            {
                case 1:
                case 2:
                    var tx = state == 1 ? Element(SingleTransmitter) : Column(QuadroTransmitter);
                    for (int i = 0; i < Averaging; i++)
                        frames.Add(Raw(state, i, tx, false));
                    break;
                case 3:
                    for (int i = 0; i < Averaging; i++)
                        frames.Add(Raw(3, i, Element(_pair1), false));
                    for (int i = 0; i < Averaging; i++)
                        frames.Add(Raw(4, i, Element(_pair2), false));
                    break;
                case 5:
                case 6:
                    // Speed shots -shots..-1, then linear shots 0..shots-1: shot s fires quadro column s.
                    for (int s = 0; s < shots; s++)
                        frames.Add(state == 5 ? Raw(5, s - shots, Reflector.Column(s, Columns), true) : Sorted(6, s - shots, s, true));
                    for (int s = 0; s < shots; s++)
                        frames.Add(state == 5 ? Raw(5, s, Reflector.Column(s, Columns), false) : Sorted(6, s, s, false));
                    break;
                case 7:
                case 8:
                    // Speed shots as in the array mode (raw for 7, sorted for 8), then one raw shot per element of the grid.
                    for (int s = 0; s < shots; s++)
                        frames.Add(state == 7 ? Raw(7, s - shots, Reflector.Column(s, Columns), true) : Sorted(8, s - shots, s, true));
                    for (int i = 0; i < Columns * 4; i++)
                        frames.Add(Raw(state, i, Reflector.Element(i, Columns), false));
                    break;
                case 9:
                    // Frames 0..8 hold noise, frames 9..40 the surface wave of element 0..31 at every element.
                    for (int i = 0; i < 9; i++)
                        frames.Add(Noise(9, i));
                    for (int i = 0; i < 32; i++)
                        frames.Add(Raw(9, 9 + i, i == FaultySensor ? null : Element(i), true));
                    break;
                case 13:
                    frames.Add(Raw(13, 0, Column(QuadroTransmitter), false));
                    break;
                case 14:
                    for (int i = 0; i < 32; i++)
                        frames.Add(Raw(14, i, Element(i), false));
                    break;
            }
            _frames = frames;
            _framesKey = key;
            return frames;
        }

        // The grid is 8 columns wide, or 16 for a 16x4 pair (MAIN STATE 2 master, 4 slave); the slave's columns are 8..15.
        private int Columns => MainState == 2 || MainState == 4 ? 16 : 8;

        private int FirstColumn => MainState == 4 ? 8 : 0;

        // Position of the unit's own element 0..31 (index y * 8 + x) or quadro column 0..7; -1 is none.
        private (float X, float Y)? Element(int element) =>
            element >= 0 && element < 32 ? Reflector.Element(element / 8 * Columns + element % 8 + FirstColumn, Columns) : ((float X, float Y)?)null;

        private (float X, float Y)? Column(int column) =>
            column >= 0 && column < 8 ? Reflector.Column(column + FirstColumn, Columns) : ((float X, float Y)?)null;

        // 32 channels interleaved sample by sample (payload[s * 32 + ch]); channel ch is the unit's element ch. No transmitter: silence.
        private byte[] Raw(int type, int index, (float X, float Y)? tx, bool speed)
        {
            var samples = new short[VectorLength * 32];
            if (tx.HasValue)
            {
                for (int ch = 0; ch < 32; ch++)
                    Reflector.Fill(samples, ch, 32, tx.Value, Element(ch).Value, VectorLength, Frequency, Periods, speed);
            }
            return Frame(type, index, VectorLength, 32, samples);
        }

        // Vectors one after another: vector j pairs quadro column s with the j-th of the unit's columns beyond s; a
        // shot with none of them carries one silent vector.
        private byte[] Sorted(int type, int index, int s, bool speed)
        {
            var first = Math.Max(s + 1, FirstColumn);
            var count = Math.Max(FirstColumn + 8 - first, 1);
            var samples = new short[VectorLength * count];
            for (int r = first; r < FirstColumn + 8; r++)
                Reflector.Fill(samples, (r - first) * VectorLength, 1, Reflector.Column(s, Columns), Reflector.Column(r, Columns), VectorLength, Frequency, Periods, speed);
            return Frame(type, index, VectorLength, count, samples);
        }

        private byte[] Noise(int type, int index)
        {
            var random = new Random(index);
            var samples = new short[VectorLength * 32];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = (short)random.Next(-2, 3);
            return Frame(type, index, VectorLength, 32, samples);
        }

        // Header: FA FA FA FA, type, 0, index (signed byte), 0, vector length (int16), vector count (int16), 4 zero bytes.
        private static byte[] Frame(int type, int index, int length, int count, short[] samples)
        {
            var frame = new byte[16 + samples.Length * 2];
            frame[0] = frame[1] = frame[2] = frame[3] = 0xFA;
            frame[4] = (byte)type;
            frame[6] = (byte)(sbyte)index;
            BitConverter.GetBytes((short)length).CopyTo(frame, 8);
            BitConverter.GetBytes((short)count).CopyTo(frame, 10);
            Buffer.BlockCopy(samples, 0, frame, 16, samples.Length * 2);
            return frame;
        }
    }
}
