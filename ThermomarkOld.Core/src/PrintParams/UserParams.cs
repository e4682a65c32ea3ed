/*
 * Immutable per-job adjustments: X/Y offsets, a heat offset added to material heat, a speed
 * override used only when above zero, and a flag the card model appends as ",I".
 */
namespace ThermomarkOld.Core.PrintParams
{
    public class UserParams
    {
        public double OffsetX { get; }

        public double OffsetY { get; }

        public int HeatOffset { get; }

        public int SpeedOverride { get; }

        public bool ImmediatePrint { get; }

        public UserParams(double offsetX, double offsetY, int heatOffset, int speedOverride, bool immediatePrint)
        {
            OffsetX = offsetX;
            OffsetY = offsetY;
            HeatOffset = heatOffset;
            SpeedOverride = speedOverride;
            ImmediatePrint = immediatePrint;
        }
    }
}
