/*
 * The detection function that DelegateHandler.Handle forwards each result to.
 */
namespace Valrenia.POVX.Discovery
{
    public delegate HandlerResult<TDR> PrinterDetectionDelegate<TDR>(TDR discoveryResult) where TDR : IDiscoveryResult;
}
