/*
 * Small array helpers that fill new arrays with one value, find a minimum, maximum or largest
 * magnitude with its first index, and copy, overwrite or rotate ranges, several of them as
 * extension methods.
 */
using System;
using System.Linq;


namespace CoreLibrary.Utils
{
    public static class ArrayHelper
    {
        public static T[] InitArray<T>(int length, T value)
        {
            var result = new T[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = value;
            }

            return result;
        }

        public static T[] InitZerosArray<T>(int length)
        {
            // Convert.ChangeType turns the int 0 into T, so T must be a type reachable from int,
            // such as double or short.
            return InitArray(length, (T) Convert.ChangeType(0, typeof(T)));
        }

        public static T[] InitOnesArray<T>(int length)
        {
            return InitArray(length, (T) Convert.ChangeType(1, typeof(T)));
        }

        public static void Min(double[] array, out int minIndex, out double minValue)
        {
            minIndex = 0;
            // Starting from double.MaxValue, an empty array returns index 0 with that value, ties
            // keep the first index, and NaN entries are never chosen.
            minValue = double.MaxValue;
            for (int i = 0, length = array.Length; i < length; i++)
            {
                if (array[i] < minValue)
                {
                    minIndex = i;
                    minValue = array[i];
                }
            }
        }

        public static void Min(short[] array, out int index, out int value)
        {
            index = 0;
            // Empty input gives index 0 with short.MaxValue; the value is widened to int for the
            // caller.
            value = short.MaxValue;
            for (int i = 0, length = array.Length; i < length; i++)
            {
                if (array[i] < value)
                {
                    index = i;
                    value = array[i];
                }
            }
        }

        public static void Max(short[] array, out int index, out int value)
        {
            index = 0;
            // Empty input gives index 0 with short.MinValue; the strict comparison keeps the first
            // of equal maxima.
            value = short.MinValue;
            for (int i = 0, length = array.Length; i < length; i++)
            {
                if (array[i] > value)
                {
                    index = i;
                    value = array[i];
                }
            }
        }

        /// <summary>
        /// Needs at least one element. Values are widened to int before Math.Abs, so -32768 gives
        /// 32768 with no overflow.
        /// </summary>
        public static void MaxAbs(short[] data, out int index, out int value)
        {
            index = 0;
            value = Math.Abs((int) data[0]);
            for (int i = 1, length = data.Length; i < length; i++)
            {
                var a = Math.Abs((int) data[i]);
                if (a > value)
                {
                    value = a;
                    index = i;
                }
            }
        }

        public static T[] GetSubArray<T>(this T[] array, int from, int to)
        {
            // Both ends are inclusive: from 2 to 4 copies 3 elements.
            var length = to - from + 1;
            var indexes = new T[length];
            Array.Copy(array, from, indexes, 0, length);
            return indexes;
        }

        public static void ChangeValues<T>(this T[] array, T value, int from, int to)
        {
            // Changes the array in place, with both ends inclusive.
            for (int i = from; i <= to; i++)
            {
                array[i] = value;
            }
        }

        public static T[] ShiftRight<T>(this T[] array)
        {
            int length = array.Length;
            T[] target = new T[length];
            System.Array.Copy(array, 0, target, 1, length - 1);
            // Rotates into a new array and leaves the input as it is: [1,2,3] gives [3,1,2]; needs
            // at least one element.
            target[0] = array[length - 1];

            return target;
        }

        public static T[] ShiftLeft<T>(this T[] array)
        {
            int length = array.Length;
            T[] target = new T[length];
            System.Array.Copy(array, 1, target, 0, length - 1);
            // Rotates the other way: [1,2,3] gives [2,3,1].
            target[length - 1] = array[0];

            return target;
        }
    }
}
