/*
 * Builds an IPrintProcessor for one print job with a completion event handler.
 */
using System;

namespace Valrenia.POVX.Printers.Print
{
    public interface IPrintProcessorFactory
    {
        IPrintProcessor Create(IPrintJob job, EventHandler<JobCompletionArgs> handler);
    }
}
