/*
 * Static holder for a private configuration-key constant named ID.
 */
namespace Valrenia.POVX.Printers
{
    public static class ConfigValueKeys
    {
        private const string ID = "";
    }
}
