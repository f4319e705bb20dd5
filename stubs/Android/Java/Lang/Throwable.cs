// Stand-in for the Java exception classes that the code catches: Throwable, Exception, RuntimeException, IllegalArgumentException.
namespace Java.Lang
{
    /// <summary>Base of the host's exceptions.</summary>
    public partial class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    /// <summary>A checked exception of the host.</summary>
    public partial class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    /// <summary>An unchecked exception of the host.</summary>
    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    /// <summary>An argument was not acceptable.</summary>
    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.Lang
{
    /// <summary>A call came at the wrong time.</summary>
    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }
}
