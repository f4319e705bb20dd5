/*
 * Adds helpers to the shared MathHelper: Vector3 component access, Rect equality, amplitude
 * scaling, sample and microsecond conversion, and unit-aware formatting. The conversions are pure
 * functions. Several guard their input by clamping or by returning 0.
 */
using System;
using CoreLibrary;

using OpenTK;

using RectangleF = Android.Graphics.RectF;

namespace Jalbetor.Utils
{
	public class MathHelper : CoreLibrary.Utils.MathHelper
	{
		public static float VectorComponentByIndex(Vector3 v, int index)
		{
			switch (index)
			{
				case 0:
					return v.X;
				case 1:
					return v.Y;
				case 2:
					return v.Z;
				default:
					throw new IndexOutOfRangeException("You tried to access this vector at index: " + index);
			}
		}

		public static bool Equal(Android.Graphics.Rect r1, Android.Graphics.Rect r2)
		{
			// Compares the four edges by value; Rect reference equality would not.
			if(r1.Left != r2.Left) { return false; }
			if(r1.Right != r2.Right) { return false; }
			if(r1.Top != r2.Top) { return false; }
			if(r1.Bottom != r2.Bottom) { return false; }

			return true;
		}

		public static float AmplitudeToPercent(float val)
		{
			return Clamp(val * 100F, -100F, 100F);
		}

		public static float RawAmplitudeToPercent(float val)
		{
			// Raw values span ±2047: 1023.5 gives 50 and 4094 gives 200, which is clamped to 100.
			return Clamp((val / 2047F) * 100F, -100F, 100F);
		}

		public static float PercentToRawAmplitude(float val)
		{
			return Clamp((val / 100F) * 2047F, -2047F, 2047F);
		}

		public static float AmplitudeToDecibel(float val)
		{
			// Magnitudes below 1 are raised to 1, so 0 gives 0 dB instead of negative infinity;
			// 100 gives 40 dB.
			return (float)(20F * Math.Log10(Math.Max(Math.Abs(val), 1F)));
		}

		public static float SampleToMicrosecond(float val, float frequency)
		{
			if (frequency <= 0F) { return 0; }

			// A non-positive frequency gives 0 instead of dividing by zero or flipping the sign.
			return (val / frequency) * 1000000F;
		}

		public static int MicrosecondToSample(float val, float frequency)
		{
			if (frequency <= 0F) { return 0; }

			// Truncated toward zero: 2.5 µs at 1,000,000 Hz gives 2.5, which becomes sample 2.
			return (int)((val / 1000000F) * frequency);
		}

		public static string FormatMeasureValueAuto(double value, MeasureUnit unit = MeasureUnit.Mm)
		{
			switch (unit)
			{
				case MeasureUnit.Inch:
					// Takes millimetres and converts to inches itself; FormatMeasureValue expects
					// a value already in the target unit.
					return FormatNumber(MmToInch(value), 1);
				default:
					return FormatNumber(value, 0);
			}
		}

		public static string FormatMeasureValue(double value, MeasureUnit unit = MeasureUnit.Mm)
		{
			switch (unit)
			{
				case MeasureUnit.Inch:
					return FormatNumber(value, 1);
				default:
					return FormatNumber(value, 0);
			}
		}

		public static double ToMeasureVelocityValue(double value, MeasureUnit unit = MeasureUnit.Mm)
		{
			switch (unit)
			{
				case MeasureUnit.Inch:
					// The inch result is scaled by 10000; ToMeasureVelocityValueRevert divides by
					// 10000 first, so the two round-trip.
					return VelocityMetricToAmerican(value) * 10000;
			}

			return value;
		}

		public static double ToMeasureVelocityValueRevert(double value, MeasureUnit unit = MeasureUnit.Mm)
		{
			switch (unit)
			{
				case MeasureUnit.Inch:
					return VelocityAmericanToMetric(value / 10000);
			}

			return value;
		}
	}
}
