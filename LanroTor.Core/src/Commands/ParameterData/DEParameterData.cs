/*
 * Carries the DE command's two-character language code from DECommandBuilder, used unchanged as
 * the parameter value.
 */
namespace LanroTor.Core.Commands.ParameterData
{
    public class DEParameterData : AbstractParameterData
    {
        public byte[] LanguageCode { get; set; }

        public DEParameterData(byte[] languageCode)
        {
            LanguageCode = languageCode;
            Name = "DE";
            Value = languageCode;
        }
    }
}
