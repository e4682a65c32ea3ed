// Stands in for MvvmCross.Views.IMvxView of MvvmCross: a view showing a view model.
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>
    /// Views implementing this for a closed TViewModel are what MvxViewsContainer finds.
    /// </summary>
    public interface IMvxView<TViewModel> : IMvxView where TViewModel : class, IMvxViewModel
    {
    }
}
