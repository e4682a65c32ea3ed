// Stands in for Java.Lang.Throwable and the Java exceptions of Mono.Android the callers throw or catch: .NET exceptions with Java names.
namespace Java.Lang
{
    public partial class Throwable : System.Exception
    {
        public Throwable(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The cause may be any .NET exception here, whereas Mono.Android's constructor takes a
        /// Java.Lang.Throwable, and no Java object is created.
        /// </summary>
        public Throwable(string message, System.Exception cause)
            : base(message, cause)
        {
        }
    }

    public partial class Exception : Throwable
    {
        public Exception(string message)
            : base(message)
        {
        }

        public Exception(string message, System.Exception cause)
            : base(message, cause)
        {
        }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException(string message)
            : base(message)
        {
        }

        public RuntimeException(string message, System.Exception cause)
            : base(message, cause)
        {
        }
    }

    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message)
            : base(message)
        {
        }
    }

    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message)
            : base(message)
        {
        }
    }
}
