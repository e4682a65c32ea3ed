using System.Collections.Generic;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels
{
    /// <summary>
    /// The title and the choices of a list dialog.
    /// </summary>
    public class ListDialogParameter
    {
        public string Title { get; set; }

        public List<string> Items { get; set; } = new List<string>();
    }
}
