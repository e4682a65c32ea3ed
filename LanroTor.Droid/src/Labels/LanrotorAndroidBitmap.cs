/*
 * Wraps an Android bitmap as a print-side AbstractBitmap and edits it by drawing onto fresh
 * ARGB_8888 bitmaps: white padding on the left or below, trimming left columns, appending another
 * bitmap on the right, and mirroring into a new instance. Width and Height are updated alongside
 * each edit. Dispose recycles the native bitmap, and pixel reads then fall back to -1 or false.
 */
using Android.Graphics;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Print;

namespace LanroTor.Droid.Labels
{
	public class LanrotorAndroidBitmap : AbstractBitmap
	{
		protected Bitmap Bitmap { get; private set; }

		public LanrotorAndroidBitmap(Bitmap bitmap) : base()
		{
			Bitmap = bitmap;
			Height = bitmap.Height;
			Width = bitmap.Width;
		}

		public override int GetPixel(int x, int y)
		{
			// A disposed bitmap reads as -1, which as an ARGB int is opaque white.
			if (Bitmap == null)
				return -1;

			return Bitmap.GetPixel(x, y);
		}

		/// <summary>
		/// Width is passed as the row stride, so rows land packed in pixels starting at offset. It
		/// returns false without copying once disposed.
		/// </summary>
		public override bool GetPixels(int[] pixels, int offset, int x, int y, int width, int height)
		{
			// Copy the bitmap buffer into the provided array of ints
			Bitmap?.GetPixels(pixels, offset, width, x, y, width, height);

			return Bitmap != null;
		}

		public override void AddWhiteFromLeft(int whiteColumnsLeftAdd)
		{
			// CreatePureBitmap returns null for zero or negative sizes, so such calls change
			// nothing. Width grows before the new bitmap is made, so the old image is drawn
			// shifted right by the added columns.
			var bitmapBlank = CreatePureBitmap(whiteColumnsLeftAdd, Height, Color.White);
			if (bitmapBlank != null)
			{
				Width += whiteColumnsLeftAdd; // Update width
				var newBitmap = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
				Canvas canvas = new Canvas(newBitmap);
				canvas.DrawColor(Color.White);
				canvas.DrawBitmap(bitmapBlank, 0, 0, null);
				canvas.DrawBitmap(Bitmap, whiteColumnsLeftAdd, 0, null);
				Bitmap = newBitmap;
			}
		}

		public override void DeleteWhiteFromLeft(int whiteColumnsLeftDelete)
		{
			// Trimming only happens when at least one column stays, and the dropped columns are
			// not checked for whiteness. Example: with Width 100, deleting 10 gives a 90-wide copy
			// of columns 10 to 99.
			if (whiteColumnsLeftDelete > 0 && whiteColumnsLeftDelete < Width)
			{
				int newWidth = Width - whiteColumnsLeftDelete;
				var bitmap = Bitmap.CreateBitmap(newWidth, Height, Bitmap.Config.Argb8888);
				for (int i = whiteColumnsLeftDelete; i < Width; i++)
				{
					for (int j = 0; j < Height; j++)
						bitmap.SetPixel(i - whiteColumnsLeftDelete, j, new Color(Bitmap.GetPixel(i, j))); // Get and set pixel color
				}

				Bitmap = bitmap; // Update the bitmap
				Width = this.Bitmap.Width; // Update Width
			}
		}


		private static Bitmap CreatePureBitmap(int w, int h, Color color)
		{
			Bitmap result = null;
			if (w > 0 && h > 0)
			{
				Bitmap tmp = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
				tmp.SetPixel(0, 0, color);
				// Scaling a single pixel without filtering yields a solid w-by-h block of exactly
				// that colour.
				result = Bitmap.CreateScaledBitmap(tmp, w, h, false);
			}
			return result;
		}


		/// <summary>
		/// Appends the other bitmap on the right; the height stays this bitmap's height, so taller
		/// content is clipped. Anything that isn't a LanrotorAndroidBitmap is ignored.
		/// </summary>
		public override void Merge(AbstractBitmap abstractBitmap)
		{
			LanrotorAndroidBitmap lanrotorBitmap = abstractBitmap as LanrotorAndroidBitmap;
			if (lanrotorBitmap != null)
			{
				int newWidth = (this.Width) + (lanrotorBitmap.Width);

				Bitmap bitmap = Bitmap.CreateBitmap(newWidth, this.Height, Bitmap.Config.Argb8888);
				Canvas canvas = new Canvas(bitmap);

				// The white fill shows wherever the appended bitmap is shorter than this one.
				canvas.DrawColor(Color.White);
				canvas.DrawBitmap(Bitmap, 0, 0, null);

				canvas.DrawBitmap(lanrotorBitmap.Bitmap, this.Width, 0, null);

				this.Bitmap = bitmap;
				this.Width = newWidth;
			}
		}

		protected void SetPixel(Bitmap bitmap, int x, int y, int color)
		{
			bitmap.SetPixel(x, y, new Color(color));
		}

		protected Bitmap CreateEmptyBitmap(int width, int heigth)
		{
			return Bitmap.CreateBitmap(width, heigth, Bitmap.Config.Argb8888);
		}

		public override AbstractBitmap HorizontalMirror()
		{
			Bitmap newBitmap = CreateEmptyBitmap(Width, Height);
			if (newBitmap != null)
			{
				// Walks column pairs inward from both edges and swaps each pair. For an odd width,
				// the middle column meets itself and is copied once. This bitmap is left
				// unchanged.
				for (int i = 0, j = newBitmap.Width - 1; j >= i; j--, i++) // 节省了一点时间	//根据大小是偶数还是奇数有点区别
				{
					for (int k = 0; k < newBitmap.Height; k++)
					{
						int tmp = Bitmap.GetPixel(i, k);
						int tmp2 = Bitmap.GetPixel(j, k);
						SetPixel(newBitmap, i, k, tmp2);
						SetPixel(newBitmap, j, k, tmp);
					}
				}
			}
			return new LanrotorAndroidBitmap(newBitmap);
		}

		public override void AddWhiteFromBottom(int xoffset)
		{
			var bitmapBlank = CreatePureBitmap(Width, xoffset, Color.White);
			// The added rows total a multiple of 8: xoffset 3 adds 3 rows and then 5 more, and
			// xoffset 10 adds 10 and then 6 more, for 16.
			if (bitmapBlank != null && xoffset > 0)
			{
				Height += xoffset; // Update height
				var newBitmap = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
				Canvas canvas = new Canvas(newBitmap);
				canvas.DrawColor(Color.White);
				canvas.DrawBitmap(Bitmap, 0, 0, null);
				canvas.DrawBitmap(bitmapBlank, 0, Height, null);
				Bitmap = newBitmap;
				if (xoffset == 0)
				{
					// nothing
				}
				else if (xoffset > 0 && xoffset < 8)
				{
					AddWhiteFromTop(8 - xoffset);
				}
				else
				{
					int tmp = xoffset % 8;
					if (tmp != 0)
					{
						AddWhiteFromTop(8 - tmp);
					}
				}
			}
		}

		private void AddWhiteFromTop(int xoffset)
		{
			var bitmapBlank = CreatePureBitmap(Width, xoffset, Color.White);
			if (bitmapBlank != null && xoffset > 0)
			{
				Height += xoffset; // Update height
				var newBitmap = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
				Canvas canvas = new Canvas(newBitmap);
				// The canvas is filled white first, so every added row is white wherever the blank
				// strip is drawn.
				canvas.DrawColor(Color.White);
				canvas.DrawBitmap(bitmapBlank, 0, Height, null);
				canvas.DrawBitmap(Bitmap, 0, 0, null);
				Bitmap = newBitmap;
			}
		}

		public override void ReviseHeight()
		{
			// Pads Height up to the next multiple of 8. For example, 50 % 8 = 2, so 6 rows are
			// added for a height of 56.
			int reviseHeight = Height % 8;
			if (reviseHeight != 0)
			{
				AddWhiteFromTop(8 - reviseHeight);
			}
		}

		public override void Dispose()
		{
			PLog.VTM($"Disposing of bitmap {Width}x{Height}");
			Bitmap?.Recycle();
			Bitmap = null;
		}
	}
}
