namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The print options of a Thermomark printer.
    /// </summary>
    public class PrintThermomarkViewModel : BaseViewModel
    {
    }
}
