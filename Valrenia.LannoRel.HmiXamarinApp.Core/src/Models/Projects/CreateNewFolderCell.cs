namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects
{
    /// <summary>
    /// The entry of a folder list that creates a new folder.
    /// </summary>
    public class CreateNewFolderCell : FolderCell
    {
    }
}
