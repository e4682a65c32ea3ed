/*
 * Declares an exception derived from ApplicationException, with fixed message texts as constants.
 * Callers pass one of them, or any other text, to the single constructor, which only forwards it
 * as the base message.
 */
using System;

namespace LanroTor.Core.Utils
{
    public class LanrotorException : ApplicationException
    {
        /// <summary>
        /// Each constant is plain text with no format placeholders, so it is passed as is.
        /// </summary>
        public const string OVERFLOW_MAX_FEED_LENGTH = "Over flow max feed paper length";

        public const string INVALID_COMMAND_NAME = "Invalid command name";

        public const string COMMAND_TIMEOUT = "Command timeout";

        public const string COMPRESS_DATA_SOURCE_FORMAT_ERROR = "Data error, not permit values except 0 and 1";

        public const string RESPONSE_BYTES_LENGTH_ERROR = "Response byte length returned from printer error";

        public const string OVERFLOW_MAX_TIME = "Over flow max time";

        public const string REQUEST_FAILED = "Request update failed";

        public const string INVALID_COPY = "Invalid Copy number";

        public const string INVALID_BITMAP = "Invalid bitmap as height is not divisible by 8";

        public const string COVER_IS_OPEN = "Printer cabin is open, printer not ready.";

        public LanrotorException(string message) :base(message)
        {

        }
        
    }

    
}
