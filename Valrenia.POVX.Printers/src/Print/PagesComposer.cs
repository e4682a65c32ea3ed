/*
 * Builds print elements on demand from a job's configured element sequence. Each element index
 * maps through the config either to a page, whose bitmask is wrapped as a page element, or to a
 * divider whose kind, length and width come from the config and the neighbouring pages.
 */
using System;

namespace Valrenia.POVX.Printers.Print
{
  public class PagesComposer
  {
    private readonly PrintJobContent content;

    public PagesComposer(PrintJobContent content)
    {
      this.content = content;
    }

    public int ElementCount => content.Config.GetElementsCount(); 

    public IPrintJobElement GetElement(int index)
    {
      // Out-of-range indexes yield null rather than throwing.
      if (index < 0 || index >= ElementCount)
      {
        return null;
      }

      var config = content.Config;
      if (!config.IsDivider(index))
      {
        // Return the image
        return new BitmaskPageElement(GetPage(config.GetPageIndexAtElement(index)));
      }

      var dividerType = config.GetDividerAtElement(index);

      // Visible dividers get at least 2 rows, so a dotted line configured with size 0 becomes 2
      // rows, while an empty gap may stay at 0.
      var minEmptyLen = dividerType == SplitLineEnum.Empty ? 0 : 2;
      var divLength = Math.Max(config.GetDivSizeAtElement(index), minEmptyLen);

      // Divider width is that of the wider neighbouring page, so neighbours 384 and 400 wide give
      // 400; it is -1 when neither neighbour maps to a page.
      var prevWidth = GetPage(config.GetPageIndexAtElement(index - 1))?.Width ?? -1;
      var nextWidth = GetPage(config.GetPageIndexAtElement(index + 1))?.Width ?? -1;
      var divWidth = Math.Max(prevWidth, nextWidth);

      switch (dividerType)
      {
        case SplitLineEnum.Cut: return new SizedCut(divWidth);
        case SplitLineEnum.DottedLine: return new Divider(new Data.ImageBitmask(new byte[] { 0x11 }, divWidth, divLength, isPattern: true));
        case SplitLineEnum.SolidLine: return new Divider(new Data.ImageBitmask(new byte[] { 0xff }, divWidth, divLength, isPattern: true));
      }

      // Empty and any unlisted divider kind fall through to a blank gap.
      return new EmptyDivider(divLength);
    }

    private Data.ImageBitmask GetPage(int pageIndex)
    {
      if(pageIndex < 0) return null;
      var bitmask = content.Pages[pageIndex].Bitmask;
      return bitmask;
    }

    /// <summary>
    /// Gets the element's metadata by index.
    /// </summary>
    /// <param name="elementIndex">Index of the element</param>
    /// <returns>Element's metadata or null.</returns>
    public string GetMetadata(int elementIndex)
    {
      var config = content.Config;
      if(config.IsDivider(elementIndex)) return null;
      var pageIndex = config.GetPageIndexAtElement(elementIndex);
      return pageIndex < 0 ? null : content.Pages[pageIndex].Metadata;
    }
  }

}
