// Stands in for MvvmCross.Platforms.Android.Presenters.IMvxAndroidViewPresenter of MvvmCross: the Android presenter the setup creates.
using MvvmCross.Presenters;

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }
}
