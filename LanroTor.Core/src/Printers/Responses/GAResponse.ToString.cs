/*
 * Renders ArticleNumber inside {GA;…|} response text.
 */
namespace LanroTor.Core.Printers.Responses
{
    public partial class GAResponse
    {
        public override string ToString()
        {
            return "{GA;" + ArticleNumber + "|}";
        }
    }
}
