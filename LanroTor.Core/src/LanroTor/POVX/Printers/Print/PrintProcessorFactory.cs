/*
 * Creates a PrintProcessor for each job, all sharing the one IPrintRequests given at construction,
 * so every processor sends through the same handler.
 */
using Valrenia.POVX.Printers.Print;

namespace LanroTor.POVX.Printers.Print
{
    public class PrintProcessorFactory : IPrintProcessorFactory
    {
        private readonly IPrintRequests printRequestsHandler;
        
        public PrintProcessorFactory(IPrintRequests printRequestsHandler)
        {
            this.printRequestsHandler = printRequestsHandler;
        }

        public IPrintProcessor Create(IPrintJob job, System.EventHandler<JobCompletionArgs> handler) {
            return new PrintProcessor(job, handler, printRequestsHandler);
        }
    }
}
