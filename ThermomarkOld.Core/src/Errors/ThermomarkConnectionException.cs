/*
 * Exception that carries only the printer it concerns, in Printer; it passes no message or inner
 * exception to the base class.
 */
using System;
using ThermomarkOld.Core.Driver;

namespace ThermomarkOld.Core.Errors
{
    public class ThermomarkConnectionException : Exception
    {
        public IThermomarkPrinter Printer { get; }

        public ThermomarkConnectionException(IThermomarkPrinter printer)
        {
            Printer = printer;
        }
    }
}
