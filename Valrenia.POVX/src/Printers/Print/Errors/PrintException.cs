/*
 * Exception that carries an error id string alongside its message.
 */
using System;

namespace Valrenia.POVX.Printers.Print.Errors
{
    public class PrintException : Exception
    {
        public string ErrorId { get; }

        public PrintException(string errorId, string message) : base(message)
        {
            ErrorId = errorId;
        }
    }
}
