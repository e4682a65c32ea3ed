/*
 * Carries the model number and renders it back as {PB;model|} text.
 */
namespace LanroTor.Core.Printers.Responses
{
    public class PBResponse
    {
        public string ModelNO { get; set; }

        public override string ToString()
        {
            return "{PB;" + ModelNO + "|}";
        }
    }
}
