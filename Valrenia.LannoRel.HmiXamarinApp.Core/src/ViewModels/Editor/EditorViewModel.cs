using System.IO;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Editor
{
    /// <summary>
    /// The label editor, a page of the app's web content.
    /// </summary>
    public class EditorViewModel : MvxViewModel<EditorViewModelParameter>
    {
        private readonly IMvxNavigationService navigationService;

        public EditorViewModel(IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
            BackPressedCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        /// <summary>
        /// Path of the editor page.
        /// </summary>
        public string BasePath => Path.Combine(DataSynchronizationService.WebContentPath, Constants.EditorPage);

        public EditorViewModelParameter CurrentEditorViewModelParameter { get; private set; }

        /// <summary>
        /// Leaves the editor.
        /// </summary>
        public IMvxCommand BackPressedCommand { get; }

        public override void Prepare(EditorViewModelParameter parameter)
        {
            CurrentEditorViewModelParameter = parameter;
        }

        /// <summary>
        /// Takes back the parameter that a recreated editor screen kept.
        /// </summary>
        public void RestoreEditorViewModelParameter(EditorViewModelParameter parameter)
        {
            CurrentEditorViewModelParameter = parameter;
        }
    }
}
