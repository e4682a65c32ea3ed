namespace ThermomarkOld.Core.PrintParams
{
    /// <summary>
    /// Marks the material settings of one printer kind (card or roll).
    /// </summary>
    public interface IMaterialParams<T>
    {
    }
}
