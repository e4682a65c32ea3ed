namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects
{
    /// <summary>
    /// The entry of a folder list that creates a new folder; it has no path.
    /// </summary>
    public class CreateNewFolderCell : FolderCell
    {
        public CreateNewFolderCell(string name, string path)
            : base(name, path)
        {
        }
    }
}
