/*
 * Decodes one custom-data byte array into error, article-number, power and material-left statuses.
 * Each status reads the same array and marks itself invalid when the array is too short, while
 * connectability is set separately by the caller.
 */
using LanroTor.Core.Printers.BleAd.model;

namespace LanroTor.Core.Printers.BleAd
{
    public class AdCustomData
    {

        public ErrorStatus ErrorStatus { get; set; }
        public PowerStatus PowerStatus { get; set; }
        public ArtNoStatus ArtNoStatus { get; set; }
        public MaterialLeftStatus MaterialLeftStatus { get; set; }
        public bool IsConnectable { get; private set; }


        public void SetStatus(byte[] customData)
        {
            ErrorStatus = new ErrorStatus(customData);

            ArtNoStatus = new ArtNoStatus(customData);

            PowerStatus = new PowerStatus(customData);
            
            MaterialLeftStatus = new MaterialLeftStatus(customData);
        }
        public void SetIsConnectable(bool flag)
        {
            this.IsConnectable = flag;
        }


    }
}
