// Stands in for MvvmCross.Exceptions.MvxException of MvvmCross: the framework's error type.
using System;

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message)
        {
        }
    }
}
