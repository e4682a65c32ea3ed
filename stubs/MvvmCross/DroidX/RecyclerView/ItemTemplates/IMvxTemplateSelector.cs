// Stands in for MvvmCross.DroidX.RecyclerView.ItemTemplates.IMvxTemplateSelector of MvvmCross: which layout an item of a recycler view gets.
namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    /// <summary>
    /// GetItemViewType gives an item's view type (items of one type share recycled views);
    /// GetItemLayoutId the layout inflated for that view type.
    /// </summary>
    public interface IMvxTemplateSelector
    {
        int GetItemViewType(object forItemObject);

        int GetItemLayoutId(int fromViewType);
    }
}
