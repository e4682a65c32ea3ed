namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects
{
    /// <summary>
    /// The projects folder itself, at the top of a folder list.
    /// </summary>
    public class RootFolderCell : FolderCell
    {
        public RootFolderCell(string name, string path)
            : base(name, path)
        {
        }
    }
}
