using System;
using System.Globalization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CoreLibrary.Utils
{
    /// <summary>
    /// Stateless helpers. The formatting methods emit "." as the decimal separator, so their output
    /// parses back with NumberFromString.
    /// </summary>
    public class MathHelper
    {

        // Константы.
        public const double TOLERANCE = Single.Epsilon;
        public const double RAD_TO_DEG = 180.0 / Math.PI;
        public const double DEG_TO_RAD = Math.PI / 180.0;
        public const double GAIN_COEFFICIENT = 0.05;
        public const int FLOAT_SIZE = 4;
        public const int INT_SIZE = 4;

        // Возвращает округлённую толщину в мм или дюймах с 2 знаками после запятой.
        public static String FormatThicknessAuto(Double value, MeasureUnit unit = MeasureUnit.Mm)
        {
            // Rounding happens in millimetres before conversion, and F2 rounds the inch value
            // again, e.g. 12.3456 mm becomes 12.41 mm, shown as "0.49".
            return FormatNumber(unit == MeasureUnit.Inch ?
                                    MmToInch(RoundThickness(value)) :
                                    RoundThickness(value), 2);
        }

        // Возвращает значение для счётчика.
        public static String FormatCounter(Double val, MeasureUnit unit = MeasureUnit.Mm)
        {
            // ToString here uses the current culture, hence the comma replacement. Values from
            // 99.95 get one decimal, inches below 9.9995 get three, and everything else gets two
            // with a leading zero: 3.5 mm gives "03.50", 5.1234 in gives "5.123", 123.4 gives
            // "123.4".
            return val >= 99.95 ? val.ToString("000.0").Replace(",", ".")
                                : unit == MeasureUnit.Inch ? val < 9.9995 ? val.ToString("0.000").Replace(",", ".")
                                                                            : val.ToString("00.00").Replace(",", ".")
                                                            : val.ToString("00.00").Replace(",", ".");
        }

        // Возвращает значение с decimals знаками после запятой.
        public static String FormatNumber(Double val, int decimals = -1)
        {
            // A negative decimals selects the general format: FormatNumber(2.5) gives "2.5",
            // FormatNumber(2.5, 2) gives "2.50".
            return val.ToString(decimals >= 0 ? $"F{decimals}" : "", CultureInfo.InvariantCulture)
                      .Replace(",", ".");
        }

        // Конвертирует String в Double.
        public static Double NumberFromString(String text, Double defaultValue = 0)
        {
            // A comma is accepted as the decimal point, so "1,5" gives 1.5. text must not be null,
            // because Replace runs before parsing.
            return Double.TryParse(text.Replace(",", "."),
                                   NumberStyles.Float,
                                   CultureInfo.InvariantCulture,
                                   out Double result) ? result : defaultValue;
        }

        // Конвертирует String в Int32.
        public static int NumberFromString(String text, int defaultValue = 0)
        {
            // Unlike the Double overload there is no comma handling: "1,5" and null both yield
            // defaultValue.
            return Int32.TryParse(text,
                                  NumberStyles.Integer,
                                  CultureInfo.InvariantCulture,
                                  out int result) ? result : defaultValue;
        }

        // Возвращает значение в mm или inch  с заданной точностью.
        public static String FormatMeasureValue(Double value, MeasureUnit unit = MeasureUnit.Mm)
        {
            return unit == MeasureUnit.Inch ? FormatNumber(value, 2) : FormatNumber(value, 1);
        }

        // Возвращает значение из mm, переведённое при необходимости в inch, c заданной точностью.
        public static String FormatMeasureValueAuto(Double value, MeasureUnit unit = MeasureUnit.Mm)
        {
            return unit == MeasureUnit.Inch ? FormatNumber(MmToInch(value), 2) : FormatNumber(value, 1);
        }

        // Сравнение чисел типа double. 
        public static Boolean Equal(Double a1, Double a2)
        {
            // Single.Epsilon is the smallest positive float (about 1.4e-45), so this holds only
            // for values that are equal or differ by a vanishingly small amount.
            return Math.Abs(a1 - a2) < TOLERANCE;
        }

        // Конвертирует градусы в радианы.
        public static Double DegreesToRadians(Double degrees)
        {
            return degrees * DEG_TO_RAD;
        }

        // Конвертирует радианы в градусы.
        public static Double RadiansToDegrees(Double radians)
        {
            return radians * RAD_TO_DEG;
        }

        // Конвертирует градусы в радианы.
        public static float DegreesToRadians(float degrees)
        {
            return (float)(degrees * DEG_TO_RAD);
        }

        // Конвертирует радианы в градусы.
        public static float RadiansToDegrees(float radians)
        {
            return (float)(radians * RAD_TO_DEG);
        }

        // Возвращает целое число ближайшее к указанному значению по направлению к нулю.
        public static Double Fix(Double value)
        {
            // Truncates toward zero: 2.7 gives 2, -2.7 gives -2.
            return value < 0.0
                ? Math.Ceiling(value)
                : Math.Floor(value);
        }

        // Меняет местами значения переменных a и b.
        public static void Swap<T>(ref T a,
                                         ref T b)
        {
            var temp = a;
            a = b;
            b = temp;
        }

        // Возвращает значения знака числа.
        public static int Sign(float number)
        {
            // Zero and NaN count as positive and yield 1.
            return number < 0 ? -1 : 1;
        }

        // Возвращает значения знака числа.
        public static int Sign(Double number)
        {
            return number < 0 ? -1 : 1;
        }

        // Oграничивает значение указанными рамками.
        public static float Clamp(float x,
                                        float min,
                                        float max)
        {
            // If min > max the result is max, e.g. Clamp(5, 10, 3) gives 3. The other overloads
            // behave the same.
            return Math.Min(Math.Max(x, min), max);
        }

        // Oграничивает значение указанными рамками.
        public static Double Clamp(Double x,
                                         Double min,
                                         Double max)
        {
            return Math.Min(Math.Max(x, min), max);
        }

        // Oграничивает значение указанными рамками.
        public static int Clamp(int x,
                                      int min,
                                      int max)
        {
            return Math.Min(Math.Max(x, min), max);
        }

        // Oграничивает значение указанными рамками.
        public static uint Clamp(uint x,
                                       uint min,
                                       uint max)
        {
            return Math.Min(Math.Max(x, min), max);
        }

        // Проверяет, является ли число степенью 2.
        public static bool IsPowerOf2(uint number)
        {
            // n & (n - 1) clears the lowest set bit, so the result is zero only when exactly one
            // bit was set. Zero itself is excluded.
            return number != 0 && (number & (number - 1)) == 0;
        }

        // Возвращает предыдущее значение ближайшее к числу, которое является степенью 2.
        public static uint PrevPower2(uint number)
        {
            // Copies the highest set bit into all lower bits, then keeps only that bit: 20 becomes
            // 31, then 16. Powers of two return themselves, and 0 returns 0.
            number |= (number >> 1);
            number |= (number >> 2);
            number |= (number >> 4);
            number |= (number >> 8);
            number |= (number >> 16);
            return number - (number >> 1);
        }

        // Возвращает следущее значение ближайшее к числу, которое является степенью 2.
        public static uint NextPower2(uint number)
        {
            // Subtracting 1 first keeps exact powers of two unchanged (16 gives 16, 20 gives 32).
            // Input 0, or anything above 2^31, wraps to 0 in unchecked arithmetic.
            uint x = number - 1;
            uint y = x | (x >> 1);
            uint z = y | (y >> 2);
            uint w = z | (z >> 4);
            uint a = w | (w >> 8);
            return (a | (a >> 16)) + 1;
        }

        // Находит медиану по не уже отсортированому массиву.
        // К примеруисходная последовательность 1, 4, 1, 5, 3, 7, 2. Медианой является число 3. 
        public static Double Median(Double[] data)
        {
            var n = data.Length;

            // Сортируем массив.
            var arr = ArrayHelper
                                  .GetSubArray(data, 0, n - 1);
            // Exchange sort, quadratic in n.
            for (var i = 0; i < n; i++)
            {
                for (var j = i + 1; j < n; j++)
                    if (arr[i] > arr[j])
                    {
                        var temp = arr[j];
                        arr[j] = arr[i];
                        arr[i] = temp;
                    }
            }

            // Ищем медиану.
            var result = 0.0;
            // For n = 7, i0 = 2 and the median is arr[3]. For n = 6, i0 = 2 and the median is the
            // mean of arr[2] and arr[3]. Example: 1, 4, 1, 5, 3, 7, 2 sorts to 1, 1, 2, 3, 4, 5,
            // 7, giving 3.
            var i0 = (int)(Math.Floor(n / 2.0) - 1);
            if (n % 2 == 0)
                result = (arr[i0 + 1] + arr[i0]) / 2.0;
            else
                result = arr[i0 + 1];
            return result;
        }

        // Нахождение списка делителей числа.
        public static List<int> FindNumberDividers(int number)
        {
            var numbers = new List<int>();
            // Trial division up to number itself, so zero or negative input gives an empty list.
            // 12 gives 1, 2, 3, 4, 6, 12.
            for (var i = 1; i <= number; i++)
                if (number % i == 0)
                    numbers.Add(i);
            return numbers;
        }

        // Конвертация из мм в дюймы.
        public static Double MmToInch(Double value)
        {
            return value / 25.4;
        }

        // Конвертация из дюймов в мм.
        public static Double InchToMm(Double value)
        {
            return value * 25.4;
        }

        // Конвертация из мм в метры.
        public static Double MmToM(Double value)
        {
            return value / 1000.0;
        }

        // Конвертация скорости из мм/с в дюйм/час.
        public static Double VelocityMetricToAmerican(Double value)
        {
            return value / 25400.0;
        }

        // Конвертация скорости из дюйм/час в мм/с.
        public static Double VelocityAmericanToMetric(Double value)
        {
            return value * 25400.0;
        }

        // Конвертирует значение в зависимости от установок единиц измерения пользователя.
        public static Double ToMeasureValue(double value, MeasureUnit mu = MeasureUnit.Mm)
        {
            return mu == MeasureUnit.Inch ? MmToInch(value) : value;
        }

        // Конвертирует значение в зависимости от установок единиц измерения пользователя.
        public static Double ToMeasureValueRevert(double value, MeasureUnit mu = MeasureUnit.Mm)
        {
            return mu == MeasureUnit.Inch ? InchToMm(value) : value;
        }

        // Конвертирует значение в зависимости от установок единиц измерения пользователя.
        public static Double ToMeasureVelocityValue(double value, MeasureUnit mu = MeasureUnit.Mm)
        {
            return mu == MeasureUnit.Inch ? VelocityMetricToAmerican(value) : value;
        }

        // Конвертирует значение в зависимости от установок единиц измерения пользователя.
        public static Double ToMeasureVelocityValueRevert(double value, MeasureUnit mu = MeasureUnit.Mm)
        {
            return mu == MeasureUnit.Inch ? VelocityAmericanToMetric(value) : value;
        }

        // Возвращает расчетное усиление в децибеллах.
        public static Double GetCalculatedGain(Double gainInDb)
        {
            // 10^(dB/20) is an amplitude ratio: 20 dB gives 10, 6 dB gives about 2.
            return Math.Pow(10, gainInDb * GAIN_COEFFICIENT);
        }

        // Округляем толщину по гамбургскому счету.
        public static Double RoundThickness(Double value)
        {
            // Works in steps of 0.0001. Each pass adds half a step and truncates one digit. Below
            // 10, two passes leave hundredths: 3.14159 gives 31415.9, then 3142, then 314, which
            // is 3.14.
            var tmp = value * 10000;
            int count;
            int divider;
            if (value < 10)
            {
                // 2 тройки

                count = 2;
                divider = 100;
            }
            else
            {
                // 3 тройки
                count = 3;
                divider = 10;
            }

            for (var i = 0; i < count; i++)
            {
                tmp += 5;
                tmp /= 10;
                tmp = Fix(tmp);
            }
            // From 10 upward, three passes leave tenths, and an even tenths count gets 0.01 added:
            // 12.3456 leaves 124 and becomes 12.41, while 12.3 stays 12.3.
            if (Math.Abs(tmp % 2) < TOLERANCE && value >= 10)
                tmp = tmp / divider + 0.01;
            else
                tmp /= divider;
            return tmp;
        }

        // Переводит буфер значений ushort в массив байтов, где каждые 4 байта
        // соответствуют одному пикселю.
        public static byte[] DataToPixels(ushort[] data)
        {
            // Each index writes only its own four bytes, so the parallel writes need no locking.
            // Example: 0x1234 becomes {0, 0x12, 0x34, 0}. An empty input gives an empty array.
            var size = data.Length;
            var p = new byte[size * 4];
            // Записываем значения в массив пикселей: старший байт числа во второй байт пикселя,
            // младший байт в третий, первый и четвёртый байты обнуляем.
            Parallel.For(0, size, delegate (int i)
            {
                var v = data[i];
                p[i * 4] = 0;
                p[i * 4 + 1] = (byte)((v >> 8) & 0xFF);
                p[i * 4 + 2] = (byte)(v & 0xFF);
                p[i * 4 + 3] = 0;
            });
            return p;
        }

    }
}
