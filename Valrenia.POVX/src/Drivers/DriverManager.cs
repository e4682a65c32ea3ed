/*
 * Holds a settable list of drivers that starts empty when constructed.
 */
using System.Collections.Generic;

namespace Valrenia.POVX.Drivers
{
    public class DriverManager
    {
        public List<IDriver> Drivers { get; set; } = new List<IDriver>();

        public DriverManager()
        {
        }
    }
}
