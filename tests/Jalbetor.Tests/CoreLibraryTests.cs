/*
 * Pins the CoreLibrary rules the app relies on, with host-free inputs and exact expected outputs.
 * These are conversion and formatting of measurements, small number helpers, JSON and
 * packed-struct serialization, the byte ring buffer with its frame search, and colour spectra.
 * Each assertion is a worked example, so a change in rounding, padding, byte order or capacity
 * shows up as a concrete mismatch.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Android.Graphics;
using CoreLibrary;
using CoreLibrary.Classes;
using CoreLibrary.RALNONO;
using CoreLibrary.Utils;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>
    /// The rules in CoreLibrary that the app's jobs rest on.
    /// </summary>
    public class CoreLibraryTests
    {
        [Fact]
        public void UnitConversionAndFormatting()
        {
            // Without a unit argument, 3.5 is padded to "03.50" while 123.4 keeps one decimal. In
            // inches, 5.1234 shows three decimals.
            Assert.Equal("03.50", MathHelper.FormatCounter(3.5));
            Assert.Equal("5.123", MathHelper.FormatCounter(5.1234, MeasureUnit.Inch));
            Assert.Equal("123.4", MathHelper.FormatCounter(123.4));
            // With a double default, "1,5" parses with the comma as the decimal point. With an int
            // default it is not accepted, and the default 7 comes back.
            Assert.Equal(1.5, MathHelper.NumberFromString("1,5", 0.0));
            Assert.Equal(7, MathHelper.NumberFromString("1,5", 7));
            Assert.Equal(1.0, MathHelper.ToMeasureValue(25.4, MeasureUnit.Inch), 9);
            Assert.Equal(25.4, MathHelper.ToMeasureValueRevert(1, MeasureUnit.Inch), 9);
            // 6350 in inches gives 0.25, which equals 6350 / 25.4 / 1000.
            Assert.Equal(0.25, MathHelper.ToMeasureVelocityValue(6350, MeasureUnit.Inch), 9);
            Assert.Equal("1.00", MathHelper.FormatMeasureValueAuto(25.4, MeasureUnit.Inch));
            Assert.Equal("25.4", MathHelper.FormatMeasureValueAuto(25.4));
            Assert.Equal(3.14, MathHelper.RoundThickness(3.14159), 9);
            Assert.Equal(12.41, MathHelper.RoundThickness(12.3456), 9);
            // 12.3456 mm is about 0.486 inches, shown as "0.49".
            Assert.Equal("0.49", MathHelper.FormatThicknessAuto(12.3456, MeasureUnit.Inch));
            Assert.Equal(10.0, MathHelper.GetCalculatedGain(20), 9);
        }

        [Fact]
        public void NumberRules()
        {
            // Seven values give the middle one of the sorted list, 3. Six values give the mean of
            // the two middle ones, (3 + 4) / 2 = 3.5.
            Assert.Equal(3.0, MathHelper.Median(new[] { 1.0, 4, 1, 5, 3, 7, 2 }));
            Assert.Equal(3.5, MathHelper.Median(new[] { 1.0, 4, 3, 5, 7, 2 }));
            // For 20, the powers of two on either side are 16 and 32. An exact power such as 16
            // stays as it is, and 0 does not count as a power of two.
            Assert.Equal(16u, MathHelper.PrevPower2(20));
            Assert.Equal(32u, MathHelper.NextPower2(20));
            Assert.Equal(16u, MathHelper.NextPower2(16));
            Assert.False(MathHelper.IsPowerOf2(0));
            // Fix cuts toward zero, so -2.7 becomes -2, not -3.
            Assert.Equal(-2.0, MathHelper.Fix(-2.7));
            Assert.Equal(new List<int> { 1, 2, 3, 4, 6, 12 }, MathHelper.FindNumberDividers(12));
            // Each ushort becomes four bytes, with the high byte 0x12 and the low byte 0x34 in the
            // middle and zeros at both ends.
            Assert.Equal(new byte[] { 0, 0x12, 0x34, 0 }, MathHelper.DataToPixels(new ushort[] { 0x1234 }));
        }

        /// <summary>
        /// Missing is left null and does not appear in the JSON, so null properties are left out of
        /// the output.
        /// </summary>
        class Sample
        {
            public string FirstName { get; set; }
            public string Missing { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void JsonUsesCamelCaseAndSwallowsErrors()
        {
            var json = JsonSerializer.Serialize(new Sample { FirstName = "a", Count = 2 });
            Assert.Equal("{\"firstName\":\"a\",\"count\":2}", json);
            Assert.Equal(2, JsonSerializer.Deserialize<Sample>(json).Count);
            // Malformed input gives null instead of an exception.
            Assert.Null(JsonSerializer.Deserialize<Sample>("{not json"));
        }

        /// <summary>
        /// Pack = 1 leaves no padding after Kind, so the struct takes 5 bytes. The int is written
        /// low byte first: 04 03 02 01.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct Packet
        {
            public byte Kind;
            public int Length;
        }

        [Fact]
        public void BinarySerializerRoundTripsPackedStruct()
        {
            var bytes = BinarySerializer<Packet>.ToByteArray(new Packet { Kind = 3, Length = 0x01020304 });
            Assert.Equal(new byte[] { 3, 4, 3, 2, 1 }, bytes);
            Assert.Equal(0x01020304, BinarySerializer<Packet>.FromByteArray(bytes).Length);
        }

        [Fact]
        public void CircularQueueWrapsAndFindsFrames()
        {
            // The capacity is 8 bytes. Six in and four out leave the head at 4, so the next four
            // bytes wrap past the end of the buffer.
            var queue = new CircularQueue<byte>(8);
            queue.Enqueue(new byte[] { 1, 2, 3, 4, 5, 6 });
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, queue.Dequeue(4));
            queue.Enqueue(new byte[] { 7, 8, 9, 10 });
            Assert.Equal(6, queue.Used());
            // Asking for 7 bytes when 6 are held gives null and removes nothing, as the next
            // dequeue of all 6 shows.
            Assert.Null(queue.Dequeue(7));
            Assert.Equal(new byte[] { 5, 6, 7, 8, 9, 10 }, queue.Dequeue(6));
            Assert.True(queue.IsEmpty());

            queue.Enqueue(new byte[] { 0xAA, 1, 2, 0xBB, 0xAA });
            // The head byte 0xAA is not the start marker 0xBB, so null comes back and the bytes
            // stay queued for the next search.
            Assert.Null(queue.Dequeue(new byte[] { 0xBB }, new byte[] { 0xBB }));
            Assert.Equal(new byte[] { 0xAA, 1, 2, 0xBB }, queue.Dequeue(new byte[] { 0xAA }, new byte[] { 0xBB }));
            // The trailing 0xAA has no end marker after it, so null comes back and that single
            // byte stays in the queue.
            Assert.Null(queue.Dequeue(new byte[] { 0xAA }, new byte[] { 0xBB }));
            Assert.Equal(1, queue.Used());
        }

        [Fact]
        public void SpectrumMapsValuesToColoursAndBack()
        {
            // There are 100 steps from black to red 200, so value 0.5 lands on red 100, and
            // GetValue maps that colour back to about 0.5.
            var spectrum = Spectrum.MakeColorSpectrum(100, new[] { Color.Argb(255, 0, 0, 0), Color.Argb(255, 200, 0, 0) });
            Assert.Equal(100, spectrum.GetColor(0.5).R);
            Assert.Equal(0.5, spectrum.GetValue(spectrum.GetColor(0.5)), 2);
            // RawPixels holds four bytes per colour, so 100 colours give 400 bytes.
            Assert.Equal(400, spectrum.RawPixels.Length);
            // This overload takes colour stops keyed by position and fills 200 entries. Entry 50
            // has green 100, and the last entry reaches the final stop's green of 200.
            var table = Spectrum.MakeColorSpectrum(200, new Dictionary<double, Color>
            {
                { 0, Color.Argb(255, 0, 0, 0) }, { 50, Color.Argb(255, 0, 200, 0) }
            });
            Assert.Equal(100, table.Pixels[50].G);
            Assert.Equal(200, table.Pixels[199].G);
        }
    }
}
