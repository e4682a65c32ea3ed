/*
 * Holds no data or behaviour beyond a parameterless constructor.
 */
using Valrenia.POVX.Printers.Print;

namespace Valrenia.POVX.Printers.Data
{
    public class PrintElement
    {
        public PrintElement()
        {
            
        }
    }
}
