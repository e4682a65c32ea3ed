/*
 * Pairs a material type with a float amount of that material remaining.
 */
namespace LanroTor.Core.Printers.Responses
{
    public struct MaterialLeftStruct
    {
        public MaterialTypeEnum MaterialType;

        public float MaterialLeft;
    }
}
