// Stands in for MvvmCross.DroidX.RecyclerView.ItemTemplates.MvxDefaultTemplateSelector of MvvmCross: every item gets the one ItemTemplateId layout.
namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    public class MvxDefaultTemplateSelector : IMvxTemplateSelector
    {
        public MvxDefaultTemplateSelector()
        {
        }

        public MvxDefaultTemplateSelector(int itemTemplateId)
        {
            ItemTemplateId = itemTemplateId;
        }

        public int ItemTemplateId { get; set; }

        /// <summary>The view type is the layout id itself.</summary>
        public int GetItemViewType(object forItemObject)
        {
            return ItemTemplateId;
        }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }
    }
}
