// Stands in for MvvmCross.IoC.MvxPropertyInjector of MvvmCross: fills an object's service properties from the container.
namespace MvvmCross.IoC
{
    public class MvxPropertyInjector
    {
    }
}
