/*
 * Holds an error id and a message for a print error; ToString renders them as ErrorId=id,Message=
 * followed by the message in double quotes.
 */
using System.Text;

namespace Valrenia.POVX.Printers.Print
{
    public class PrintErrorState
    {
        public PrintErrorState(string errorId, string message)
        {
            ErrorId = errorId;
            Message = message;
        }

        public string ErrorId { get; }

        public string Message { get; }

        public override string ToString()
        {
            return new StringBuilder("ErrorId=").Append(ErrorId).Append(",Message=\"").Append(Message).Append("\"")
                .ToString();
        }
    }
}
