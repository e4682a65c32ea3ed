/*
 * Plain set of condition flags, false until set, whose ToString lists every flag as Name:Value
 * joined by commas, for example ScissorsError:False,CabinOpen:True and so on.
 */
namespace LanroTor.Core.Printers.Responses
{
    public class MaterialStatus
    {
        public bool ScissorsError;
        public bool CabinOpen;
        public bool NoMaterial;
        public bool CancelPrint;
        public bool InvalidMaterial;
        public bool LowBattery;
        public bool ValidationError;

        public override string ToString()
        {
            return $"ScissorsError:{ScissorsError}," +
                    $"CabinOpen:{CabinOpen}," +
                    $"NoMaterial:{NoMaterial}," +
                    $"CancelPrint:{CancelPrint}," +
                    $"InvalidMaterial:{InvalidMaterial}," +
                    $"LowBattery:{LowBattery}," +
                    $"ValidationError:{ValidationError}";
        }
    }
}
