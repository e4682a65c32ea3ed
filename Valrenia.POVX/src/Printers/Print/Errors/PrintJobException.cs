/*
 * Exceptions tied to one print job, carrying its PrintJobID and an error id. The two subclasses
 * fix the error id to "PrintCanceled" and "InvalidMaterial", the same strings as the matching
 * PrintingErrorMessages constants.
 */
using System;

namespace Valrenia.POVX.Printers.Print.Errors
{
    public class PrintJobException : Exception
    {
        public PrintJobID JobId { get; }
        public string ErrorId { get; }

        public PrintJobException(PrintJobID jobId, string errorId, string message) : base(message)
        {
            JobId = jobId;
            ErrorId = errorId;
        }
    }

    public class PrintJobCanceledException : PrintJobException
    {
        public PrintJobCanceledException(PrintJobID id, string message) : base(id, "PrintCanceled", message)
        {
        }
    }

    public class InvalidMaterialException : PrintJobException
    {
        public InvalidMaterialException(PrintJobID id, string message) : base(id, "InvalidMaterial", message)
        {
        }
    }

}
