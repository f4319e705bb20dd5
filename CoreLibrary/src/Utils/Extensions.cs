/*
 * Steps an enum value to the next or previous declared value, wrapping around at either end, after
 * rejecting any type argument that is not an enum.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;


namespace CoreLibrary.Utils
{
    public static class Extensions
    {
        public static T NextValue<T>(this T src) where T : struct
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException(string.Format("Argumnent {0} is not an Enum", typeof(T).FullName));
            }

            // Enum.GetValues orders by underlying value, so for an enum A, B, C, C.NextValue()
            // gives A and A.PrevValue() gives C.
            T[] values = (T[]) Enum.GetValues(src.GetType());
            int index = Array.IndexOf(values, src) + 1;
            var value = index < values.Length ? values[index] : values[0];

            return value;
        }

        public static T PrevValue<T>(this T src) where T : struct
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException(string.Format("Argumnent {0} is not an Enum", typeof(T).FullName));
            }

            T[] values = (T[]) Enum.GetValues(src.GetType());
            // A value not in the list gets -1 from IndexOf, so it steps to the last value here and
            // to the first in NextValue.
            int index = Array.IndexOf(values, src) - 1;
            var value = index >= 0 ? values[index] : values[values.Length - 1];

            return value;
        }
    }
}
