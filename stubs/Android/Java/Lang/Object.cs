// Stand-in for Java.Lang.Object: the base of every host object; plain .NET object with boxing of primitive values.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Base of the host's objects.</summary>
    public partial class Object : IDisposable
    {
        /// <summary>Creates a new object.</summary>
        public Object()
        {
        }

        /// <summary>Wrapper constructor; the handle is kept and nothing else happens.</summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        /// <summary>The handle given to the wrapper constructor.</summary>
        public IntPtr Handle { get; private set; }

        /// <summary>The runtime class of this object.</summary>
        public Class Class => new Class(GetType());

        /// <summary>Releases the object.</summary>
        /// <summary>The object as the given type (a plain cast here), or null.</summary>
        public TResult JavaCast<TResult>() where TResult : class => this as TResult;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the object's resources.</summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(bool value) => new Boxed(value);
        public static implicit operator Object(int value) => new Boxed(value);
        public static implicit operator Object(long value) => new Boxed(value);
        public static implicit operator Object(float value) => new Boxed(value);
        public static implicit operator Object(double value) => new Boxed(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator bool(Object value) => (bool) ((Boxed) value).Value;
        public static explicit operator int(Object value) => Convert.ToInt32(((Boxed) value).Value);
        public static explicit operator long(Object value) => Convert.ToInt64(((Boxed) value).Value);
        public static explicit operator float(Object value) => Convert.ToSingle(((Boxed) value).Value);
        public static explicit operator double(Object value) => Convert.ToDouble(((Boxed) value).Value);

        /// <summary>A primitive value held as an object (Boolean, Integer, Long, Float, Double).</summary>
        private sealed class Boxed : Object
        {
            public Boxed(object value) => Value = value;

            public object Value { get; }

            public override string ToString() => Value is bool b ? (b ? "true" : "false") : Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);

            public override bool Equals(object obj) => obj is Boxed other && Equals(Value, other.Value);

            public override int GetHashCode() => Value.GetHashCode();
        }
    }

    /// <summary>The runtime class of an object.</summary>
    public sealed partial class Class : Object
    {
        private readonly Type _type;

        internal Class(Type type) => _type = type;

        /// <summary>The class name without its namespace.</summary>
        public string SimpleName => _type.Name;

        /// <summary>The full class name.</summary>
        public string Name => _type.FullName;
    }
}
