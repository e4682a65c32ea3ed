namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels
{
    /// <summary>
    /// What the editor opens.
    /// </summary>
    public class EditorViewModelParameter
    {
        /// <summary>
        /// The project file to edit; null for a new project.
        /// </summary>
        public string ProjectPath { get; set; }
    }
}
