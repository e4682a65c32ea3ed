namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels
{
    /// <summary>
    /// The title, the hint and the starting text of a text input dialog.
    /// </summary>
    public class InputTextDialogParameter
    {
        public string Title { get; set; }

        public string Hint { get; set; }

        public string Text { get; set; }
    }
}
