/*
 * Makes the same type-to-layout choice as the folder browser, except that project cells use
 * item_project_to_save. The returned layout id is both the view type and, through GetItemLayoutId,
 * the layout to inflate.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.ProjectInfo;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.TemplateSelectors
{
    public class SaveProjectTemplateSelector:IMvxTemplateSelector
    {
        public int ItemTemplateId { get; set; }
        

        public int GetItemViewType(object forItemObject)
        {
            // The type tests are ordered and the first match returns, so a cell that is an
            // instance of several of these types takes the earliest layout.
            if (forItemObject is RootFolderCell)
            {
                return Resource.Layout.item_root_folder;
            }
            if (forItemObject is FavouriteFolderCell)
            {
                return Resource.Layout.item_favorites_folder;
            }

            if (forItemObject is CreateNewFolderCell)
            {
                return Resource.Layout.item_create_new;
            }

            if (forItemObject is FolderCell)
            {
                return Resource.Layout.item_folder;
            }

            if (forItemObject is ProjectCell)
            {
                return Resource.Layout.item_project_to_save;
            }

            // Unmatched objects yield -1.
            return -1;
        }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }
    }
}
