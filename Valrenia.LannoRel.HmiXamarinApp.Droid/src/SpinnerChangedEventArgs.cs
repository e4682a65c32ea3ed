using System;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
    /// <summary>
    /// Event for showing or hiding spinner
    /// </summary>
    public class SpinnerChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Is visible?
        /// </summary>
        public bool IsSpinnerVisible { get; set; }
    }
}
