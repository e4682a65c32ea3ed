using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects
{
    /// <summary>
    /// A folder in a list of project folders.
    /// </summary>
    public class FolderCell : MvxNotifyPropertyChanged
    {
        private bool isSelected;

        public FolderCell(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; }

        public string Path { get; }

        /// <summary>
        /// True for the folder whose projects are shown.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
