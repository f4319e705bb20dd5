// Stand-in for Android.OS.Parcel, IParcelable and IParcelableCreator: values written and read back in order.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>Flags for WriteToParcel.</summary>
    [System.Flags]
    public enum ParcelableWriteFlags
    {
        None = 0,
        ReturnValue = 1
    }

    /// <summary>An object that can be written to a parcel.</summary>
    public partial interface IParcelable
    {
        int DescribeContents();

        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }

    /// <summary>Creates parcelables from parcels.</summary>
    public partial interface IParcelableCreator
    {
        Java.Lang.Object CreateFromParcel(Parcel source);

        Java.Lang.Object[] NewArray(int size);
    }

    /// <summary>A sequence of values read back in the order written.</summary>
    public sealed partial class Parcel : Java.Lang.Object
    {
        private readonly List<object> _values = new List<object>();

        private int _position;

        /// <summary>A new empty parcel.</summary>
        public static Parcel Obtain() => new Parcel();

        /// <summary>Moves the read position (in values).</summary>
        public void SetDataPosition(int pos) => _position = pos;

        public void WriteInt(int val) => _values.Add(val);

        public int ReadInt() => (int) _values[_position++];

        public void WriteFloat(float val) => _values.Add(val);

        public float ReadFloat() => (float) _values[_position++];

        public void WriteDouble(double val) => _values.Add(val);

        public double ReadDouble() => (double) _values[_position++];

        public void WriteString(string val) => _values.Add(val);

        public string ReadString() => (string) _values[_position++];

        public void WriteFloatArray(float[] val) => _values.Add(val == null ? null : (float[]) val.Clone());

        public float[] CreateFloatArray() => (float[]) _values[_position++];

        public void WriteValue(Java.Lang.Object v) => _values.Add(v);

        public Java.Lang.Object ReadValue(Java.Lang.ClassLoader loader) => (Java.Lang.Object) _values[_position++];
    }
}
