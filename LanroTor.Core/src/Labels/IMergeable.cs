/*
 * Contract for objects that can merge their contents into a given SingleLabel.
 */
namespace LanroTor.Core.Labels
{
    public interface IMergeable
    {
        void MergeLabelTo(SingleLabel label);
    }
}
