/*
 * Pairs card and roll material settings for one job. The one-argument constructors set the other
 * side to null, and each printer model reads only its own side and throws when that side is null.
 */
namespace ThermomarkOld.Core.PrintParams
{
    public class MaterialParams
    {
        public MaterialParams(MaterialParamsCard card, MaterialParamsRoll roll)
        {
            Card = card;
            Roll = roll;
        }

        public MaterialParams(MaterialParamsCard card)
        {
            Card = card;
            Roll = null;
        }

        public MaterialParams(MaterialParamsRoll roll)
        {
            Card = null;
            Roll = roll;
        }

        public MaterialParamsCard Card { get; }

        public MaterialParamsRoll Roll { get; }
    }
}
