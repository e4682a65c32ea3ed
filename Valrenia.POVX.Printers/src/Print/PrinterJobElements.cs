/*
 * Defines the element kinds the composer hands out. Every kind except BitmaskPageElement reports
 * IsDivider true, and only the two cut kinds report IsCut. Elements without a bitmask return null
 * content, while Divider and BitmaskPageElement forward bytes, width and height from their
 * bitmask.
 */
using Valrenia.POVX.Printers.Data;

namespace Valrenia.POVX.Printers.Print
{
  class Cut : IPrintJobElement
  {
    /// <summary>
    /// A single shared instance is enough, since a plain cut carries no state.
    /// </summary>
    public static readonly Cut Instance = new Cut();

    public bool IsCut => true;
    public bool IsDivider => true;

    public byte[] BinaryContent => null;

    public int Width => 0;
    public int Height => 0;
  }

  /// <summary>
  /// A cut that carries a width, which the composer sets to the wider neighbouring page; its height
  /// is always 0.
  /// </summary>
  class SizedCut : IPrintJobElement
  {
    public bool IsCut => true;
    public bool IsDivider => true;

    public byte[] BinaryContent => null;

    public int Width { get; }
    public int Height => 0;

    public SizedCut(int width)
    {
      Width = width;
    }
  }

  /// <summary>
  /// A blank gap whose height is the divider length in rows and whose width is 0.
  /// </summary>
  class EmptyDivider : IPrintJobElement
  {
    public bool IsCut => false;
    public bool IsDivider => true;

    public byte[] BinaryContent => null;

    public int Width => 0;
    public int Height { get; }
    public EmptyDivider(int length)
    {
      Height = length;
    }
  }

  class Divider : IPrintJobBitmaskElement
  {
    public Divider(ImageBitmask bitmask)
    {
      Bitmask = bitmask;
    }

    public bool IsCut => false;
    public bool IsDivider => true;

    public byte[] BinaryContent => Bitmask.Bitmask;
    public IBitmask Bitmask { get; }

    public int Width => Bitmask.Width;
    public int Height => Bitmask.Height;
  }

  class BitmaskPageElement : IPrintJobBitmaskElement
  {
    public BitmaskPageElement(ImageBitmask bitmask)
    {
      Bitmask = bitmask;
    }

    public bool IsCut => false;
    public bool IsDivider => false;

    public byte[] BinaryContent => Bitmask.Bitmask;
    public IBitmask Bitmask { get; }

    public int Width => Bitmask.Width;
    public int Height => Bitmask.Height;
  }
}
