/*
 * Holds a model name and version; unlike the other replies here, a comma follows WO:
 * {WO,name,version|}.
 */
using System;

namespace LanroTor.Core.Printers.Responses
{
    public class WOResponse
    {
        public string ModelName { get; set; }
        public string Version { get; set; }

        public override string ToString()
        {
            return "{WO," + ModelName + "," + Version + "|}";
        }
    }
}
