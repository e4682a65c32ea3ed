// Stands in for MvvmCross.Plugin.IMvxPlugin of MvvmCross: a plugin that registers its services when loaded.
namespace MvvmCross.Plugin
{
    public interface IMvxPlugin
    {
    }
}
