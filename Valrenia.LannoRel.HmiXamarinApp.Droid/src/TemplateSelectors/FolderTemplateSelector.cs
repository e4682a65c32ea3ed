/*
 * Picks the row layout for each cell of the folder browser by the cell's type. The layout resource
 * id doubles as the view type, and GetItemLayoutId returns it as is.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.TemplateSelectors
{
    public class FolderTemplateSelector : IMvxTemplateSelector
    {
        public int ItemTemplateId { get; set; }


        public int GetItemViewType(object forItemObject)
        {
            // The checks run in order and the first match wins, so if one cell class derives from
            // another, the earlier test decides its layout.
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
                return Resource.Layout.item_project;
            }

            // Objects of none of these types get -1, which names no layout.
            return -1;
        }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }
    }
}
