/*
 * Declares a stateless class whose only member is an empty parameterless constructor.
 */
namespace Valrenia.POVX.Printers.Print
{
  public class PageOrder
  {
    public PageOrder()
    {

    }
  }
}
