/*
 * Snapshot of one print job: its id, state, optional error, completion, and an optional counter of
 * Done out of OfTotal. Both counter values default to -1, and ToString leaves the counter out
 * whenever OfTotal is negative and leaves out the error when it is null.
 */
using System.Text;

namespace Valrenia.POVX.Printers.Print
{
    public class PrintJobStatus
    {
        public PrintJobID Id { get; }

        public PrintJobState State { get; }

        public PrintErrorState ErrorState { get; }

        public PrintCompletion Completion { get; }

        public int Done { get; }

        public int OfTotal { get; }

        public PrintJobStatus(PrintJobID id, PrintJobState state, PrintErrorState errorState,
            PrintCompletion completion, int done = -1, int ofTotal = -1)
        {
            Id = id;
            State = state;
            ErrorState = errorState;
            Completion = completion;
            Done = done;
            OfTotal = ofTotal;
        }

        public override string ToString()
        {
            return new StringBuilder("PrintJobStatus: Id=").Append(Id).Append(",State=").Append(State)
                .Append(ErrorState == null ? "" : $"(Error={ErrorState})")
                .Append(",Completion=").Append(Completion)
                .Append(OfTotal < 0 ? "" : $",Done:{Done}/{OfTotal}")
                .ToString();
        }
    }
}
