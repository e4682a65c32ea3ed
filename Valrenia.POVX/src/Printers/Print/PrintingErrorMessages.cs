/*
 * String error ids for printing failures. PrintCanceled and InvalidMaterial match the ids set by
 * PrintJobCanceledException and InvalidMaterialException, and Unknown has the same value as
 * ConnectionErrorState.UnknownError.
 */
namespace Valrenia.POVX.Printers.Print
{
    public class PrintingErrorMessages
    {
        public const string Cut = "CutError";
        public const string Unknown = "UnknownError";
        public const string NoMaterial = "NoMaterial";
        public const string PrintCanceled = "PrintCanceled";
        public const string BadConnection = "BadConnection";
        public const string InvalidMaterial = "InvalidMaterial";
        public const string InsufficientMaterial = "InsufficientMaterial";
        public const string IncompatibleMaterial = "IncompatibleMaterial";
    }
}
