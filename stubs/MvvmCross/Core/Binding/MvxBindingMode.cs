// Stands in for MvvmCross.Binding.MvxBindingMode of MvvmCross: the directions a binding updates in.
namespace MvvmCross.Binding
{
    /// <summary>
    /// Default takes the target binding's DefaultMode.
    /// </summary>
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource
    }
}
