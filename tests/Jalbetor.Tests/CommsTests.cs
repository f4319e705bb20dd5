using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunicationShared;
using CommunicationShared.Constants;
using Device;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>
    /// The app's identity and communication engines against stand-in units started in-process, each test on its
    /// own loopback address.
    /// </summary>
    public class CommsTests
    {
        [Fact]
        public void Identity_ReadsSerialMacAndVersion_AndBlinks()
        {
            // The using block disposes the unit even when an assertion throws, so a failing test
            // does not leave it running.
            using (var unit = StartUnit("127.0.3.1"))
            {
                var engine = new JalbetorNeoIdentityEngine();
                // The three out values are compared as one tuple, so a mismatch in any of them
                // shows all three.
                Assert.True(engine.GetDeviceSignature("127.0.3.1", out var serial, out var mac, out var version));
                Assert.Equal((unit.Serial, unit.Mac, unit.Version), (serial, mac, version));
                Assert.True(engine.Show("127.0.3.1"));
            }
        }

        [Fact]
        public void Identity_FailsWhereNoUnitListens()
        {
            // No unit is started on 127.0.3.2. The call must return false and still leave serial
            // as an empty string, not null.
            Assert.False(new JalbetorNeoIdentityEngine().GetDeviceSignature("127.0.3.2", out var serial, out _, out _));
            Assert.Equal("", serial);
        }

        [Fact]
        public void Connect8x4_SendsMainStateAndSettings_UnitHoldsThem()
        {
            // CommsLink connects in its constructor by default, so messages can be pushed at once.
            using (var link = new CommsLink("127.0.3.3"))
            {
                link.Engine.PushMessage(new SetGainMessage(24));
                link.Engine.PushMessage(new SetTGCMessage(0.25f));
                link.Engine.PushMessage(new SetPeriodsMessage(2f));
                link.Engine.PushMessage(new SetVectorLengthMessage(2048));
                link.Engine.PushMessage(new SetQuadro8x4TransmitterMessage(3));
                link.Sync();

                // A plain 8x4 connection leaves MainState 1 on the unit. The 16x4 pair test
                // expects 2 on the master instead.
                Assert.Equal(1, link.Unit.MainState);
                Assert.Equal("24", link.Unit.Settings["GAIN"]);
                // The TGC of 0.25f is held by the unit scaled by 100, as the text "25" (0.25 × 100
                // = 25).
                Assert.Equal("25", link.Unit.Settings["TGC X 100"]);
                Assert.Equal((2048, 2f, 3), (link.Unit.VectorLength, link.Unit.Periods, link.Unit.QuadroTransmitter));
            }
        }

        [Fact]
        public void Connect_ReportsFailureWhereNoUnitListens()
        {
            // With connect false the constructor skips connecting. The unit listens on .4, but the
            // start message below names .5, where nothing listens.
            using (var link = new CommsLink("127.0.3.4", connect: false))
            {
                // Connect returns the bool that NetworkConnectedEvent carries, so a failed
                // connection must still raise that event with false.
                Assert.False(link.Connect(StartPairCommunicationMessage.New8x4("127.0.3.5")));
            }
        }

        [Fact]
        public void ArrayShot_RaisesLinearData_28VectorsOfTheVectorLength()
        {
            using (var link = new CommsLink("127.0.3.6"))
            {
                link.Engine.PushMessage(new SetVectorLengthMessage(2048));
                link.Engine.PushMessage(new SetMeasuringStateMessage(DeviceMeasurementStates.ARRAY));
                link.Sync();
                // The two-argument event is packed into one tuple so that Await can carry it.
                // Pressing the unit's button 1 fires the shot only after the handler is attached.
                var (speed, raw) = CommsLink.Await<(short[], short[])>(h => link.Engine.LinearDataReceivedEvent += (s, r) => h((s, r)),
                    () => link.Unit.Press(1));

                Assert.Equal(DeviceMeasurementStates.ARRAY_PROCESSED, link.Unit.MeasuringState);
                // Each of the 28 vectors takes a 4096-sample slot whatever the vector length is,
                // so the buffer holds 28 × 4096 = 114688 samples.
                Assert.Equal(28 * 4096, speed.Length);
                Assert.Equal(28 * 4096, raw.Length);
                for (int v = 0; v < 28; v++)
                {
                    // With vector length 2048, only the first half of each slot carries signal.
                    // For example, vector 1 has data at 4096..6143, and 6144..8191 stays zero.
                    Assert.Contains(raw.Skip(v * 4096).Take(2048), x => x != 0);
                    Assert.All(raw.Skip(v * 4096 + 2048).Take(2048), x => Assert.Equal(0, x));
                }
            }
        }

        [Fact]
        public void MatrixShot_RaisesMatrixData()
        {
            using (var link = new CommsLink("127.0.3.7"))
            {
                link.Engine.PushMessage(new SetMeasuringStateMessage(DeviceMeasurementStates.MATRIX));
                link.Sync();
                var (speed, matrix) = CommsLink.Await<(short[], short[])>(h => link.Engine.MatrixDataReceivedEvent += (s, m) => h((s, m)),
                    () => link.Unit.Press(1));

                Assert.Equal(DeviceMeasurementStates.MATRIX_PROCESSED, link.Unit.MeasuringState);
                Assert.Equal(28 * 4096, speed.Length);
                // The matrix buffer holds 1024 vectors, again in 4096-sample slots.
                Assert.Equal(1024 * 4096, matrix.Length);
                Assert.Contains(speed, x => x != 0);
                Assert.Contains(matrix, x => x != 0);
            }
        }

        [Fact]
        public void AscanState_DeliversAveragedAscanData()
        {
            using (var link = new CommsLink("127.0.3.8"))
            {
                // Averaging is queued ahead of the state change, so it is already applied when the
                // A-scan stream starts. No Sync call is needed.
                link.Engine.PushMessage(new SetAscanAveragingMessage(3));
                // The state change itself starts the data, so it is the action passed to Await.
                var data = CommsLink.Await<short[]>(h => link.Engine.AscanAnalysisFullDataReceivedEvent += h,
                    () => link.Engine.PushMessage(new SetMeasuringStateMessage(DeviceMeasurementStates.ASCAN_QUADRO)));

                // An A-scan frame from one unit is 32 vectors of 4096 samples. The 16x4 pair test
                // expects twice that.
                Assert.Equal(32 * 4096, data.Length);
                Assert.Contains(data, x => x != 0);
            }
        }

        [Fact]
        public void SelfCheck_DeliversSensorCheckData()
        {
            using (var link = new CommsLink("127.0.3.9"))
            {
                var data = CommsLink.Await<short[]>(h => link.Engine.SensorCheckDataReadyEvent += h,
                    () => link.Engine.PushMessage(new SetMeasuringStateMessage(DeviceMeasurementStates.SELFCHECK_ACTIVE)));

                Assert.Equal(5373952, data.Length);
            }
        }

        [Fact]
        public void BatteryInfo_IsParsed()
        {
            using (var link = new CommsLink("127.0.3.10"))
            {
                // Sync returns the BatteryInfo that the engine parsed from the master's battery
                // reply.
                var info = link.Sync();

                Assert.Equal((4352, 80, 76, -700, 2982), (info.Status, info.LevelLeft, info.LevelRight, info.CurrentLeft, info.TemperatureLeft));
            }
        }

        [Fact]
        public void UnitGoingAway_RaisesDisconnection()
        {
            using (var link = new CommsLink("127.0.3.11"))
            {
                // After the unit is disposed, a battery request gives the engine a message to
                // send. The test expects NetworkDisconnectedEvent within Await's 30-second limit.
                Assert.True(CommsLink.Await<bool>(h => link.Engine.NetworkDisconnectedEvent += () => h(true), () =>
                {
                    link.Unit.Dispose();
                    link.Engine.PushMessage(new GetBatteryInfoMessage());
                }));
            }
        }

        [Fact]
        public void Pair16x4_SplitsTheTransmitter_AndMergesBothAscans()
        {
            // Giving a slave address makes CommsLink connect with a 16x4 pair message instead of
            // an 8x4 one.
            using (var link = new CommsLink("127.0.3.12", "127.0.3.13"))
            {
                // Quadro column 10 of the 16-column pair is the slave's column 2.
                link.Engine.PushMessage(new SetQuadro16x4TransmitterMessage(10));
                var data = CommsLink.Await<short[]>(h => link.Engine.AscanAnalysisFullDataReceivedEvent += h,
                    () => link.Engine.PushMessage(new SetMeasuringStateMessage(DeviceMeasurementStates.ASCAN_QUADRO)));

                // In a 16x4 pair the master ends in MainState 2 and the slave in 4.
                Assert.Equal((2, 4), (link.Unit.MainState, link.Slave.MainState));
                // The master's transmitter is set to -1, while the slave takes the column inside
                // its own half.
                Assert.Equal((-1, 2), (link.Unit.QuadroTransmitter, link.Slave.QuadroTransmitter));
                // The merged frame holds 64 vectors of 4096 samples, 32 from each unit.
                Assert.Equal(64 * 4096, data.Length);
                // Eight-vector groups alternate master, slave; only the slave fired.
                Assert.All(data.Take(8 * 4096), x => Assert.Equal(0, x));
                // The second eight-vector group, samples 32768..65535, is the slave's first group
                // and must carry signal.
                Assert.Contains(data.Skip(8 * 4096).Take(8 * 4096), x => x != 0);
            }
        }

        /// <summary>
        /// Builds a unit on the address and sends its log to TextWriter.Null unless a writer is
        /// given. It starts the unit before returning, so callers get a unit that is already
        /// listening.
        /// </summary>
        internal static Unit StartUnit(string address, System.IO.TextWriter output = null)
        {
            var unit = new Unit(address) { Output = output ?? System.IO.TextWriter.Null };
            unit.Start();
            return unit;
        }
    }

    /// <summary>
    /// Stand-in unit(s) and the app's communication engine, running and connected as ConnectionManager does it.
    /// </summary>
    internal sealed class CommsLink : IDisposable
    {
        /// <summary>
        /// Slave is null for a single-unit link, and Dispose skips it then.
        /// </summary>
        public readonly Unit Unit, Slave;
        /// <summary>
        /// Every link's engine is made with IsProcessedLinear set to true, before its loop is
        /// started.
        /// </summary>
        public readonly JalbetorNeoCommunicationEngine Engine = new JalbetorNeoCommunicationEngine { IsProcessedLinear = true };

        public CommsLink(string address, string slaveAddress = null, bool connect = true)
        {
            // The units are started before the engine loop, so the connect message finds a
            // listener.
            Unit = CommsTests.StartUnit(address);
            Slave = slaveAddress == null ? null : CommsTests.StartUnit(slaveAddress);
            // As ConnectionManager runs it: a failing loop ends quietly.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try { Engine.Start(); }
                catch (Exception) { }
            });
            // With a slave the link connects with New16x4(master, slave), otherwise with
            // New8x4(address). Either way, a refused connection fails the constructor.
            if (connect)
                Assert.True(Connect(Slave == null ? StartPairCommunicationMessage.New8x4(address)
                    : StartPairCommunicationMessage.New16x4(address, slaveAddress)));
        }

        public bool Connect(StartPairCommunicationMessage message)
        {
            // The handler is attached before the message is pushed, so a reply that comes quickly
            // is not missed.
            return Await<bool>(h => Engine.NetworkConnectedEvent += h, () => Engine.PushMessage(message));
        }

        /// <summary>Reads the battery; every message pushed before has then been carried out.</summary>
        public BatteryInfo Sync()
        {
            return Await<BatteryInfo>(h => Engine.MasterBatteryInfoEvent += h, () => Engine.PushMessage(new GetBatteryInfoMessage()));
        }

        /// <summary>
        /// Attaches a handler, then runs the action that should raise the event. This order catches
        /// an event raised while the action is still running. TrySetResult keeps only the first
        /// value if the event fires again. RunContinuationsAsynchronously keeps continuations off
        /// the thread that raises the event. The call fails the test if nothing arrives within 30
        /// seconds.
        /// </summary>
        public static T Await<T>(Action<Action<T>> subscribe, Action act)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe(v => result.TrySetResult(v));
            act();
            Assert.True(result.Task.Wait(30000), "The expected event did not come.");
            // The task has completed by this point, so Result does not block.
            return result.Task.Result;
        }

        public void Dispose()
        {
            // The engine is disposed before the units it talks to.
            Engine.Dispose();
            Unit.Dispose();
            Slave?.Dispose();
        }
    }
}
