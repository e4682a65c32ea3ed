namespace Valrenia.POVX.Printers
{
    /// <summary>
    /// <para>The interface declares methods used to handle exceptions detected
    /// during print job.</para>
    /// <para>The IExceptionCallback.onSomething() methods are called instead of thrown
    /// exceptions. It is our preferred way to handle errors.</para>
    /// <para>A driver decides, which exceptions are critical and must be handled immediately
    /// and which are not. Critical exceptions are handled with appropriate interface
    /// method. Non-critical exceptions are passed to the standard DriverCallback.onPrintError()
    /// method.</para>
    /// <para>For example, if there is no material in the printer, the driver calls IExceptionCallback.onNoMaterial()
    /// method soon after the error occurred. And if there is not enough material in
    /// the printer, a call to IExceptionCallback.onMaterialLengthInsufficient() method
    /// is postponed until the driver detected this error while processing the job.</para>
    /// <para>While user decides which error messages to show to users, a driver decides,
    /// whether or not to interrupt a print job to show the message immediately. And
    /// after handling this exception, a driver decides either to drop the current job
    /// entirely, or to retry it.</para>
    /// <para>Generally, a production code must implement all cases; it may use a superclass
    /// implementation with default stubs for all methods and override only necessary
    /// methods.</para>
    /// </summary>
    public interface IExceptionCallback
    {
        /// <summary>
        /// Printer material is not not suitable for current printer
        /// </summary>
        void OnInvalidMaterial();

        /// <summary>
        /// There is no material in the printer
        /// </summary>
        void OnNoMaterial();

        /// <summary>
        /// <para>Printer scissors or cutter went wrong</para>
        /// <para>The call of this method means, that these errors could be recovered.</para>
        /// </summary>
        void OnScissorsError();

        /// <summary>
        /// Printer cabin (top lid) is open
        /// </summary>
        void OnCabinOpen();

        /// <summary>
        /// Driver cancelled current print job because the print job is invalid
        /// </summary>
        void OnCancelPrint();

        /// <summary>
        /// There was a critical error in the print data, therefore the driver cancelled
        /// current print job
        /// </summary>
        void OnPrintDataValidationError();

        /// <summary>
        /// Material is about to end, it may end before the print job is done
        /// </summary>
        /// <param name="materialLengthLeft">expected material length to be left when the print job is finished</param>
        /// <param name="lengthNeeded">length needed to be left when the print job is finished, no error when materialLengthLeft >= lengthNeeded</param>
        void OnMaterialLengthInsufficient(float materialLengthLeft, float lengthNeeded);

        /// <summary>
        /// Material count is insufficient, there would not be enough material left when
        /// the print job is finished
        /// </summary>
        /// <param name="materialCountLeft">expected material count to be left when the print job is finished</param>
        /// <param name="countNeeded">count needed to be left when the print job is finished, no error when materialCountLeft >= countNeeded</param>
        void OnMaterialCountInsufficient(int materialCountLeft, int countNeeded);

        /// <summary>
        /// <para>Driver detected a logical error in print data (e.g. illegal code) or internal
        /// printer error, the job could be drop entirely.</para>
        /// <para>The call of this method means, that there was a critical error in the
        /// print data or else and the driver cancelled the print job.</para>
        /// </summary>
        void OnMaterialTypeError();

        /// <summary>
        /// Printer did not respond to the command request within specified time
        /// </summary>
        /// <param name="CommandName">The command that timed out</param>
        void OnCommandTimeoutError(string CommandName);

        /// <summary>
        /// Handshake/initialization has failed
        /// </summary>
        void OnHandShakeError();

        /// <summary>
        /// The response received doesn't match the expected response for particular
        /// command.
        /// </summary>
        /// <param name="commandName">The response is received for</param>
        /// <param name="responseName">The response type received</param>
        void OnResponseNotMatchedError(string commandName, string responseName);
    }
}
