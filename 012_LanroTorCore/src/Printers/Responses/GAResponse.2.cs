namespace LanroTor.Core.Printers.Responses
{
    /// <summary>
    /// Holds the article number reply; ToString rebuilds it in the printer's "{GA;...|}" framing.
    /// </summary>
    public class GAResponse
    {
        public string ArticleNumber { get; set; }

        public override string ToString()
        {
            return "{GA;" + ArticleNumber + "|}";
        }
    }
}
