namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects
{
    /// <summary>
    /// A project in a list of projects.
    /// </summary>
    public class ProjectCell
    {
    }
}
