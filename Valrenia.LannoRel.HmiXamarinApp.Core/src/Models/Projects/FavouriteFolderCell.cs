namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects
{
    /// <summary>
    /// The folder of the projects marked as favourites.
    /// </summary>
    public class FavouriteFolderCell : FolderCell
    {
        public FavouriteFolderCell(string name, string path)
            : base(name, path)
        {
        }
    }
}
