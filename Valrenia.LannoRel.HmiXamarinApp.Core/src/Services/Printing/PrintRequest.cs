using System.Collections.Generic;
using Newtonsoft.Json;
using Valrenia.POVX.Printers;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing
{
    /// <summary>
    /// A print the page asks for on "ws/print/labels": its label images as PNG data URLs
    /// ("data:image/png;base64,..."), one a label, printed in that order.
    /// </summary>
    public class PrintRequest
    {
        [JsonProperty("images")]
        public List<string> Images { get; set; } = new List<string>();

        [JsonProperty("copies")]
        public int Copies { get; set; } = 1;

        [JsonProperty("material")]
        public string Material { get; set; }

        /// <summary>
        /// Address of the printer chosen in the page; without it the active printer prints.
        /// </summary>
        [JsonProperty("printer")]
        public string Printer { get; set; }

        /// <summary>
        /// A PrintModeEnum name; ZxP when missing.
        /// </summary>
        [JsonProperty("printMode")]
        public string PrintMode { get; set; }

        [JsonProperty("dieCut")]
        public bool DieCut { get; set; }

        /// <summary>
        /// The printer chosen for the print from PrinterManager's list.
        /// </summary>
        [JsonIgnore]
        public IPrinter Target { get; set; }

        /// <summary>
        /// The bytes of a label image.
        /// </summary>
        public static byte[] ImageBytes(string dataUrl)
        {
            return System.Convert.FromBase64String(dataUrl.Substring(dataUrl.IndexOf(',') + 1));
        }
    }
}
