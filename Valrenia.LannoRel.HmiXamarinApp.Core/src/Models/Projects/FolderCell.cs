namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects
{
    /// <summary>
    /// A folder in a list of project folders.
    /// </summary>
    public class FolderCell
    {
    }
}
