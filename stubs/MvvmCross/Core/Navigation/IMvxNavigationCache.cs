// Stands in for MvvmCross.Navigation.Cache.IMvxNavigationCache of MvvmCross: the navigation service's cache (a constructor argument only).
namespace MvvmCross.Navigation.Cache
{
    /// <summary>
    /// MvxNavigationService takes one because its callers pass one (null); this stand-in keeps
    /// nothing in it.
    /// </summary>
    public interface IMvxNavigationCache
    {
    }
}
