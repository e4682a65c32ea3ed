namespace Valrenia.POVX.Printers.Print;

/// <summary>
/// An image bitmap.
/// Meant for data adjustments of an image before it is sent to the printer. 
/// </summary>
/// <remarks>
/// Separate implementations are implemented for different platform classes, e.g. 
/// SKBitmap for Xamarin and Bitmap for native Android.
/// If it doesn't matter which kind of bitmap is returned, BitmapReader should be used
/// for image handling. It returns a Bitmap type that is defined in Printers.Print.
/// </remarks>
public abstract class AbstractBitmap : IBitmap
{
  public int Width { get; protected set; }
  public int Height { get; protected set; }

  public abstract int GetPixel(int x, int y);

  /// <summary>
  /// Fills pixels from offset with the given rectangle; the return value reports success.
  /// </summary>
  public abstract bool GetPixels(int[] pixels, int offset, int x, int y, int width, int height);

  /// <summary>  
  /// Add white columns to the bitmap from the left.
  /// The verticality of the image is toggled before and after the action. This way the data
  /// is exactly as it is destined to come to the print-head.
  /// </summary>
  public abstract void AddWhiteFromLeft(int whiteColumnsLeftAdd);

  /// <summary>  
  /// Add white columns to the bitmap from the bottom.
  /// No toggling of the y-axis needed this adds directly to the bottom of the image.
  /// (The existing data will be in upside-down position after this.)
  /// To be used to print the first part of a job image.
  /// </summary>
  public abstract void AddWhiteFromBottom(int xoffset);

  /// <summary>  
  /// Deletes white columns from the bitmap from the left.
  /// </summary>
  public abstract void DeleteWhiteFromLeft(int whiteColumnsLeftDelete);

  /// <summary>
  /// Combines another bitmap into this one in place.
  /// </summary>
  public abstract void Merge(AbstractBitmap abstractBitmap);

 public abstract void ReviseHeight();

  /// <summary>
  /// Return a horizontally mirrored version of this bitmap 
  /// </summary>
  public abstract AbstractBitmap HorizontalMirror();

  public abstract void Dispose();
}
